using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;
using Seltefen.Base.Models.DB;

namespace Seltefen.Core.Helper
{
    public static class Utils
    {
        public static string Base64Decode(string base64EncodedData)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64EncodedData));
        }

        /// <summary>
        /// Builds a "javascript:" link that sends the command through sendCmd in site.js. The value
        /// is put between single quotes as it is (unless jsNumber), so "' + value + '" joins a
        /// script variable. "DeviceID" in otherPara replaces the template's device, the other keys
        /// travel as ExtraArgs.
        /// </summary>
        public static string CommandItemToJSUrl(CommandTemplate ct, string value, bool jsNumber = false, Dictionary<string, string> otherPara = null)
        {
            if (ct == null)
            {
                return "javascript:void(0);";
            }
            string deviceId = ct.DeviceID;
            var extraArgs = new Dictionary<string, string>();
            foreach (var para in otherPara ?? new Dictionary<string, string>())
            {
                if (para.Key == "DeviceID")
                    deviceId = para.Value;
                else
                    extraArgs[para.Key] = para.Value;
            }
            string jsValue = jsNumber ? value : "'" + value + "'";
            return "javascript:sendCmd('" + HttpUtility.JavaScriptStringEncode(ct.Type) + "','" + HttpUtility.JavaScriptStringEncode(ct.Command) + "',"
                + jsValue + ",'" + HttpUtility.JavaScriptStringEncode(deviceId) + "'," + JsonConvert.SerializeObject(extraArgs) + ");";
        }

        /// <summary>
        /// Imports the public part (Modulus, Exponent) of an XML key; the empty private elements
        /// that .NET's FromXmlString refuses are ignored.
        /// </summary>
        public static void FromXmlStringX(this RSA rsa, string xmlString)
        {
            var key = XElement.Parse(xmlString);
            rsa.ImportParameters(new RSAParameters
            {
                Modulus = Convert.FromBase64String(key.Element("Modulus").Value),
                Exponent = Convert.FromBase64String(key.Element("Exponent").Value)
            });
        }
    }

    public static class AsyncHelpers
    {
        /// <summary>
        /// Runs the task on the thread pool and blocks until its result is there.
        /// </summary>
        public static T RunSync<T>(Func<Task<T>> task)
        {
            return Task.Run(task).GetAwaiter().GetResult();
        }
    }
}
