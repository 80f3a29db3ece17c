/*
 * Manages the stored users and roles through the database context passed to the constructor.
 * SeedDefaultUsersAndRoles creates the three fixed roles and a disabled admin user with ID 1 and
 * no password. IsAdminPassSet then reports whether that admin has since received a hash, so
 * seeding has to run before it. Lookups and saves share the one context, so a user read here and
 * then changed stays tracked until SaveUser commits it.
 */
using System;
using System.Linq;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;

namespace Seltefen.Core.Service
{
    public class UserService : IUserService
    {
        private readonly DBCoreContext _db;

        public UserService(DBCoreContext db)
        {
            _db = db;
        }

        public void SeedDefaultUsersAndRoles()
        {
            AuthRole adminRole = _db.AuthRoles.FirstOrDefault(x => x.AuthRoleID == 1);
            if (adminRole == null)
                adminRole = _db.AuthRoles.Add(new AuthRole() { AuthRoleID = 1, Rolename = "Administrator", IsReadOnly = true }).Entity;

            AuthRole userRole = _db.AuthRoles.FirstOrDefault(x => x.AuthRoleID == 2);
            if (userRole == null)
                userRole = _db.AuthRoles.Add(new AuthRole() { AuthRoleID = 2, Rolename = "Benutzer", IsReadOnly = true }).Entity;

            AuthRole visitorRole = _db.AuthRoles.FirstOrDefault(x => x.AuthRoleID == (int)AuthRoleEnum.Guest);
            if (visitorRole == null)
                visitorRole = _db.AuthRoles.Add(new AuthRole() { AuthRoleID = (int)AuthRoleEnum.Guest, Rolename = "Gast", IsReadOnly = true }).Entity;

            // Each role variable is non-null by this point, either found or newly added, so the
            // roles are committed before the admin user below is linked to adminRole.
            if (adminRole != null || userRole != null || visitorRole != null)
            {
                _db.SaveChanges();
            }

            AuthUser adminUser = _db.AuthUsers.FirstOrDefault(x => x.AuthUserID == 1);
            if (adminUser == null)
            {
                _db.AuthUsers.Add(new AuthUser()
                {
                    AuthUserID = 1,
                    Role = adminRole,
                    Username = "admin",
                    Fullname = "",

                    IsInitial = true,

                    State = AuthUserStatus.Disabled,
                    PasswordHash = "",
                    PasswordSalt = "",
                    PasswordLastUpdate = DateTimeOffset.MinValue
                });
                _db.SaveChanges();
            }
        }

        public bool IsAdminPassSet()
        {
            AuthUser adminUser = _db.AuthUsers.FirstOrDefault(x => x.AuthUserID == 1);
            // Only a non-blank hash counts, so the empty string stored by seeding means the admin
            // password is still unset.
            return !String.IsNullOrWhiteSpace(adminUser.PasswordHash);
        }

        public AuthUser GetUserByID(int ID)
        {
            return _db.AuthUsers.FirstOrDefault(x => x.AuthUserID == ID);
        }

        public void SaveUser(AuthUser user)
        {
            // An ID of zero or below marks a new user to add. Any other user is saved only through
            // changes the context already tracks, such as one loaded by GetUserByID.
            if(user.AuthUserID <= 0)
            {
                _db.AuthUsers.Add(user);
            }
            _db.SaveChanges();
        }

        /// <summary>
        /// A user without a stored hash (the seeded admin before the wizard) never matches.
        /// </summary>
        public bool TestPassword(AuthUser user, string password)
        {
            return !string.IsNullOrWhiteSpace(user.PasswordHash) && password != null && user.TestPassword(password);
        }

        public AuthRole GetRoleByID(int ID)
        {
            return _db.AuthRoles.FirstOrDefault(x => x.AuthRoleID == ID);
        }
    }
}
