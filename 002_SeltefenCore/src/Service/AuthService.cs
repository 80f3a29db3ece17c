/*
 * Talks to a cloud service to obtain a login token and a license list, stores both in
 * configuration, verifies the stored signed licenses, and builds claims principals for user and
 * guest logins. GetTokenCI saves the customer number that GetLicData later compares with the
 * customer number inside each license, and GetLics stores the signed license strings that
 * GetLicData checks. Login depends on that chain through hasPremium: without a valid premium
 * license only initial users get in. Every method opens its own DI scope, so the database context
 * and services live for one call only.
 */
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.Transfer;
using Seltefen.Core.Helper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;

namespace Seltefen.Core.Service;

public class AuthService : IAuthService
{
    /// <summary>
    /// Root provider. Each method creates its own scope from it, so the scoped DBCoreContext and
    /// services it resolves are disposed when that call ends.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    public AuthService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }
    public async Task<CloudAuthUserdata> GetTokenCI(string email, string password, bool UpdateDataInDB)
    {
        var retval = default(CloudAuthUserdata);
        using (var scope = _serviceProvider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<DBCoreContext>();
            var cloudURL = db.Configurations.FirstOrDefault(x => x.ConfigID == 12).Value.Replace(@"wss://", "https://").Replace(@"ws://", "http://");
            cloudURL += @"api/cloudauth/GetTokenCI";

            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(cloudURL);
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // Credentials are sent as form fields, even though the Accept header asks for JSON
                // back.
                var newItem = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("email", email),
                    new KeyValuePair<string, string>("password", password),
                });

                using (var resp = await client.PostAsync(cloudURL, newItem))
                {
                    var content = await resp.Content.ReadAsStringAsync();
                    // An empty or whitespace body leaves retval at null, so the caller receives
                    // null rather than an exception.
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        retval = JsonConvert.DeserializeObject<CloudAuthUserdata>(content);
                    }
                }
            }
            // Only a response carrying TokenCC is persisted. The token goes to configuration 11
            // and CustomerID goes to 29, which is the value GetLicData later matches against the
            // customer number inside each license.
            if (UpdateDataInDB)
                if (retval != null)
                    if (retval.TokenCC != null)
                    {
                        var con = scope.ServiceProvider.GetRequiredService<ISeltefenService>();
                        con.Config.SaveConfig(11, retval.TokenCC, "0");
                        con.Config.SaveConfig(29, retval.CustomerID, "0");
                    }

        }
        return retval;
    }

    /// <summary>
    /// Fetches the license list for a token and records the outcome in configuration 32
    /// (LicLastCheck). The result is "ncloud" when there is no token, "ok" with at least one
    /// license, "na" with none, and "fail" when the HTTP request fails.
    /// </summary>
    public async Task<List<CloudAuthUserArticleLic>> GetLics(string TokenCI, bool UpdateDataInDB)
    {
        var retval = new List<CloudAuthUserArticleLic>();
        using (var scope = _serviceProvider.CreateScope())
        {
            // A missing token skips the network call entirely and yields an empty list.
            if (string.IsNullOrWhiteSpace(TokenCI))
            {
                updateLastLicStateCheck(scope, "ncloud");
                return new List<CloudAuthUserArticleLic>();
            }
            var db = scope.ServiceProvider.GetRequiredService<DBCoreContext>();
            var cloudURL = db.Configurations.FirstOrDefault(x => x.ConfigID == 12).Value.Replace(@"wss://", "https://").Replace(@"ws://", "http://");
            cloudURL += @"api/cloudauth/getlics";

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(cloudURL);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var newItem = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("TokenCI", TokenCI),
                    });

                    using (var resp = await client.PostAsync(cloudURL, newItem))
                    {
                        var content = await resp.Content.ReadAsStringAsync();
                        if (!string.IsNullOrWhiteSpace(content))
                        {
                            retval = JsonConvert.DeserializeObject<List<CloudAuthUserArticleLic>>(content);
                        }

                    }
                }
                // An empty body leaves the initial empty list in place, which counts as "na".
                if (retval.Count > 0)
                {
                    updateLastLicStateCheck(scope, "ok");
                }
                else
                {
                    updateLastLicStateCheck(scope, "na");
                }
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException is mapped here. The state is recorded first, then a
                // new exception with a fixed message is thrown, so the caller gets no list and the
                // licenses are not stored. Other exceptions, such as a JSON parse error, propagate
                // without updating the check state.
                updateLastLicStateCheck(scope, "fail");
                throw new Exception("Keine Verbindung zum Seltefen Cloud Service.");
            }

            // ArticleType 0 is stored as LicCloud (30) and 1 as LicPremium (31), the IDs
            // GetLicData reads. Other article types are ignored, and each stored entry gets a UTC
            // update timestamp.
            if (UpdateDataInDB)
            {
                var con = scope.ServiceProvider.GetRequiredService<ISeltefenService>();
                foreach (var cloudauthArticleLic in retval)
                {
                    if (cloudauthArticleLic.ArticleType == 0)
                    {
                        var cfg = new Configuration() { ConfigID = 30, Type = "Core", Key = "LicCloud", Value = cloudauthArticleLic.Lic, ValueType = Configuration.CfgValueType.Internal };
                        ((BaseEntity)cfg).DTLastUpdate = DateTime.UtcNow;
                        con.Config.AddConfig(cfg, true);
                    } else if (cloudauthArticleLic.ArticleType == 1)
                    {
                        var cfg = new Configuration() { ConfigID = 31, Type = "Core", Key = "LicPremium", Value = cloudauthArticleLic.Lic, ValueType = Configuration.CfgValueType.Internal };
                        ((BaseEntity)cfg).DTLastUpdate = DateTime.UtcNow;
                        con.Config.AddConfig(cfg, true);
                    }
                }
            }
        }
        return retval;
    }

    /// <summary>
    /// Writes the status word to configuration 32 together with the current UTC timestamp.
    /// </summary>
    private void updateLastLicStateCheck(IServiceScope scope, string val)
    {
        var con = scope.ServiceProvider.GetRequiredService<ISeltefenService>();
        var cfg = new Configuration() { ConfigID = 32, Type = "Core", Key = "LicLastCheck", Value = val, ValueType = Configuration.CfgValueType.Internal };
        ((BaseEntity)cfg).DTLastUpdate = DateTime.UtcNow;
        con.Config.AddConfig(cfg, true);
    }

    /// <summary>
    /// Premium means the type 1 license verifies without error and its expiry is now or later. When
    /// no data is stored, the result is "-" and ValidUntil stays DateTime.MinValue, so the check
    /// fails as well.
    /// </summary>
    private bool hasPremium()
    {
        var licError = GetLicData(1, out var validUntil);
        return licError == null && validUntil.HasValue && validUntil.Value >= DateTime.UtcNow;
    }

    /// <summary>
    /// Returns null for any rejection: unknown username, inactive state, wrong password, a cloud
    /// login by a user denied cloud access, or no premium license for a user whose IsInitial is
    /// false. As a result, without premium only initial users can log in.
    /// </summary>
    public ClaimsPrincipal Login(string username, string password, bool IsLoginFromCloud, string PushTokenEncrypted, string PushTokenDevice)
    {
        var retval = default(ClaimsPrincipal);
        using (var scope = _serviceProvider.CreateScope())
        {
            var ub = scope.ServiceProvider.GetService<IUserService>();
            var db = scope.ServiceProvider.GetRequiredService<DBCoreContext>();

            var user = db.AuthUsers
                .Include(x => x.Role)
                .Where(x => x.Username == username).FirstOrDefault();


            if (user != null)
            {
                if (user.State != AuthUserStatus.Active)
                {
                    return retval;
                }

                if (ub.TestPassword(user, password) == false)
                {
                    return retval;
                }

                if (IsLoginFromCloud && user.DenyCloudAccess)
                {
                    return retval;
                }

                if (!hasPremium() && user.IsInitial == false)
                {
                    return retval;
                }

                // The claims carry user ID, name, email, role ID and full name. A missing email,
                // role or full name becomes an empty string, so no claim value is null.
                var claims = new List<Claim>
                {
                    new Claim("AuthUserID", user.AuthUserID.ToString()),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", user.Username),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress", user.Email ?? string.Empty),
                    new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", user.Role?.AuthRoleID.ToString() ?? string.Empty),
                    new Claim("Fullname", user.Fullname ?? string.Empty),
                };

                // Passing "Cookies" as the authentication type makes the identity count as
                // authenticated.
                var identity = new ClaimsIdentity(claims, "Cookies");
                retval = new ClaimsPrincipal(identity);

                // Push token details are saved only when both parts are given, stamped with the
                // current local time.
                if (PushTokenEncrypted != null && PushTokenDevice != null)
                {
                    user.PushTokenDevice = PushTokenDevice;
                    user.PushTokenEncrypted = PushTokenEncrypted;
                    user.PushTokenLastUpdate = DateTimeOffset.Now;
                    db.SaveChanges();
                }

            }
        }

        return retval;
    }

    /// <summary>
    /// Builds a fixed guest principal with AuthUserID "0" and role claim "3", without touching the
    /// database or checking any license.
    /// </summary>
    public ClaimsPrincipal LoginGuest()
    {
        ClaimsPrincipal retval = default(ClaimsPrincipal);
            var claims = new List<Claim>
                {
                    new Claim("AuthUserID", "0"),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", "Gast"),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress", string.Empty),
                    new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", "3"),
                    new Claim("Fullname", "Gast"),
                };

            var identity = new ClaimsIdentity(claims, "Cookies");
            retval = new ClaimsPrincipal(identity);

        return retval;
    }

    /// <summary>
    /// Verifies a stored license and returns null when it is valid, "-" when no data is stored for
    /// the type, or an error text otherwise. ValidUntil is only meaningful on a null result. Types
    /// other than 0 and 1 leave licdata null and so also return "-".
    /// </summary>
    public string GetLicData(int ArticleType, out DateTime? ValidUntil)
    {
        string retval = null;
        // Starts at DateTime.MinValue rather than null, so HasValue is true even on the failure
        // paths.
        ValidUntil = DateTime.MinValue;
        try
        {
            using (var scope = _serviceProvider.CreateScope())
            {
                var seltefenService = scope.ServiceProvider.GetRequiredService<ISeltefenService>();
                //' Grab Customer-Number
                var customerid = seltefenService.Config.GetConfig(29, "0")?.Value;

                //' Grab license-data
                string licdata = null;
                if (ArticleType == 0)
                {
                    licdata = seltefenService.Config.GetConfig(30, "0")?.Value;
                }
                else if (ArticleType == 1)
                {
                    licdata = seltefenService.Config.GetConfig(31, "0")?.Value;
                }

                if (string.IsNullOrWhiteSpace(licdata))
                {
                    return "-";
                }

                // The stored format is "signature|body", with both parts in Base64. The signature
                // part decodes to hex bytes joined by dashes; for example "0A-FF" gives the bytes
                // 0x0A and 0xFF.
                var licparts = licdata.Split('|');

                var licsignstr = Utils.Base64Decode(licparts[0]);
                var licsign = licsignstr.Split("-");

                byte[] bytes = new byte[licsign.Length];
                for (int i = 0; i < licsign.Length; i++)
                {
                    bytes[i] = Convert.ToByte(licsign[i], 16);
                }

                // Only a public key (modulus and exponent) is imported, so this instance can
                // verify signatures but cannot sign.
                using (RSA csp = RSA.Create()) // (RSAParameters Public RSA key)
                {
                    csp.KeySize = 4096;
                    // Import the RSA Key information. This only needs
                    // toinclude the public key information.

                    csp.FromXmlStringX(@"<RSAKeyValue><Modulus>u+aroRttQqD1xAAWUOnBF0cSj71bXN78RZD9KuVv5jsMt+w+yPaqleYpQDdjVlKU9M82LK/VX6wJzpGyZS8+aHs5j6O6cBE0pGkjq6Tx+nnfBfihZhrhyy8VfNyC3w2zoe3T9iEu984tPevSNJ6dBNhzdnPCLsa/YCjUXiUSgv9ighyRuN3Ac+bqaZoQFlKLgCvhEYOLLV4MagAcZE6xyyRPP15K2YZab1iDYL5h6bsGFshnTTG5SnI7wXfHh4CI+VPUihlPF1qBHJJbqKhxurxq9iVG3FTNxQ6yOe2aO7y8xlHK/K434Eq+z9hIFahRt4RTDxKI7aJaOEjm3jtlOULsRNXulTPbhekNh0E7MBeAQ2XXhR6yRm+oV5QEJctiFZh7B8ejAPWYdM1ga7wA0T0SdAd3pYapRH4Qc8gRUR6T1XgwmlczkskL+IjsoQC1e7GPE0xpCGANo/GnAg43xf2RDqp6ba1VIQo1MV5A2TBfS0FUaecKXDut67ARhmLMcgJx5aoFTCj2+ObMYgMmXFrdmgNyPZYFp9TeWQCpDTTweonSEzCx8fgsgDUcR4/dntrBwLay1eSXvwuHZWNa6cIXkDx9YnHSUUvQ3i6L2SkOeYs0U+VaLAvZ+RPwM5OsjaSBXVgkycaXXcE3uMTZ6QParHDNb4MrEMLNtmwallE=</Modulus><Exponent>AQAB</Exponent><P></P><Q></Q><DP></DP><DQ></DQ><InverseQ></InverseQ><D></D></RSAKeyValue>");

                    //' Check Signature
                    bool isValidContent = csp.VerifyData(System.Text.Encoding.UTF8.GetBytes(licparts[1]),    // The data whose signature needs to be verified
                                    bytes,  // The signature that needs to be verified
                                    HashAlgorithmName.SHA256,                   // ShaSha256 used for creating the signature
                                    RSASignaturePadding.Pkcs1); // Padding used for creating the signature
                    // The signature covers the UTF-8 bytes of the body while it is still in Base64
                    // form, not the decoded JSON, so the stored body text must stay byte for byte
                    // unchanged.
                    if (isValidContent == false)
                    {
                        return "Signaturfehler!";
                    }
                }

                //' Extract Content-String (Customer)
                var licbody = Utils.Base64Decode(licparts[1]);
                dynamic obj = JsonConvert.DeserializeObject(licbody);


                // The customer number in the signed JSON must equal configuration 29, which
                // GetTokenCI writes. A license for another customer is rejected even when its
                // signature is valid.
                if (customerid != (string)obj.CustomerID)
                {
                    return "Signatur stimmt nicht mit Kundennummer überein!";
                }

                // ValidUntil in the JSON is read as a tick count and passed to the DateTime
                // constructor.
                ValidUntil = new DateTime((long)obj.ValidUntil);
            }
        }
        catch (Exception ex)
        {
            // Any failure, including malformed data, a missing separator or a bad hex byte, is
            // turned into its message text. Callers therefore see a non-null error string instead
            // of an exception.
            retval = ex.Message;
        }

        return retval;
    }

}
