/*
 * Role picker model: every role with its selection flag, plus an OverwriteChildren switch.
 */
using System.Collections.Generic;
using System.Linq;

namespace Seltefen.Base.Models.ViewModels
{
    public class RolesSelectionVM
    {
        public List<RoleVM> AllRoles { get; set; } = new List<RoleVM>();

        public bool OverwriteChildren { get; set; }

        /// <summary>
        /// Returns the AuthRoleID of each selected role, in AllRoles order, or an empty list if
        /// none is selected.
        /// </summary>
        public List<int> GetSelectedRoleIDs()
        {
            return this.AllRoles.Where(w => w.IsSelected).Select(x => x.AuthRoleID).ToList();
        }
    }

    public class RoleVM
    {
        public int AuthRoleID { get; set; }

        public string Rolename { get; set; }

        public bool IsSelected { get; set; }

        public RoleVM()
        {
        }
    }
}
