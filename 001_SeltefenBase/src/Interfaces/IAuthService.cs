/*
 * Contract for signing in and for cloud licences: Login and LoginGuest return a ClaimsPrincipal,
 * the cloud token and licence calls are asynchronous and can also update the database.
 */
using System.Security.Claims;

namespace Seltefen.Base.Interfaces
{
    public interface IAuthService
    {
        Task<CloudAuthUserdata> GetTokenCI(string email, string password, bool UpdateDataInDB);
        Task<List<CloudAuthUserArticleLic>> GetLics(string TokenCI, bool UpdateDataInDB);
        ClaimsPrincipal Login(string username, string password, bool IsLoginFromCloud = false, string PushTokenEncrypted = null, string PushTokenDevice = null);
        ClaimsPrincipal LoginGuest();
        /// <summary>
        /// The validity date comes back through the out parameter, next to the returned string.
        /// </summary>
        string GetLicData(int ArticleType, out DateTime? ValidUntil);
    }
}
