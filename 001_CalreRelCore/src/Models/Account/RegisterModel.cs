/*
 * Holds sign-up data as plain properties. It does not check that Password equals ConfirmPassword
 * or that any field is filled.
 */
using CalreRel.Core.Enums;

namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// Body of /Account/Register; EditProfile sends only FirstName and LastName.
    /// </summary>
    public class RegisterModel
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string MobilePhone { get; set; }
        /// <summary>
        /// Null means no school is picked.
        /// </summary>
        public int? SchoolId { get; set; }
        public string SchoolName { get; set; }
        public bool MailActive { get; set; }
        public bool IsApprovedKVKK { get; set; }
        public ProjectRoles ProjectRole { get; set; }
    }
}
