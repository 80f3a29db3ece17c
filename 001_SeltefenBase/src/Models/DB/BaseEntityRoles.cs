/*
 * Exposes role IDs as a list but persists them as one semicolon-separated string, so [1, 5] is
 * stored as "1;5".
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Seltefen.Base.Models.DB
{
    public class BaseEntityRoles : BaseEntity
    {
        [NotMapped]
        public List<int> RoleIDs
        {
            get
            {
                // Null or blank storage gives an empty list. Each get builds a new list, so adding
                // to it leaves roleIDs unchanged.
                if (string.IsNullOrWhiteSpace(roleIDs))
                {
                    return new List<int>();
                }

                return roleIDs.Split(';').Select(int.Parse).ToList();
            }

            set
            {
                if (value == null)
                {
                    roleIDs = "";
                }
                else
                {
                    roleIDs = string.Join<int>(';', value);
                }
            }
        }

        protected internal string roleIDs { get; set; }
    }
}
