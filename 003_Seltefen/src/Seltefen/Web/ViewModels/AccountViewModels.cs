/*
 * Form models for the login page and the two setup-wizard steps; model binding checks the
 * DataAnnotations, and DataType.Password marks fields to be rendered as password inputs.
 */
using System.ComponentModel.DataAnnotations;

namespace Seltefen.Web.ViewModels
{
    public class LoginVM
    {
        public string Username { get; set; }

        [DataType(DataType.Password)]
        public string Password { get; set; }

        public bool SaveLogin { get; set; }
    }

    public class WizardInitialVM
    {
        [Required]
        public string Username { get; set; }

        [Required]
        [StringLength(100, MinimumLength = 6)]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// Stays true when the post carries no value for it.
        /// </summary>
        public bool SendUsageData { get; set; } = true;
    }

    public class WizardCloudConnectVM
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }
    }
}
