/*
 * Role record with a database-generated integer key, a required Rolename and an IsReadOnly flag;
 * it extends BaseEntity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Seltefen.Base.Models.DB
{
    public class AuthRole : BaseEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AuthRoleID { get; set; }

        [Required]
        public string Rolename { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
