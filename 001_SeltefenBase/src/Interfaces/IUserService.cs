/*
 * Contract for user accounts: seed default users and roles, load and save users, and test a
 * password against a user.
 */
using Seltefen.Base.Models.DB;

namespace Seltefen.Base.Interfaces
{
    public interface IUserService
    {
        void SeedDefaultUsersAndRoles();
        bool IsAdminPassSet();
        AuthUser GetUserByID(int ID);
        void SaveUser(AuthUser user);
        bool TestPassword(AuthUser user, string password);
    }
}
