/*
 * Turns a Json.NET token into a dynamic value: an object becomes an ExpandoObject, an array a list
 * of ExpandoObjects, and a plain value its raw CLR value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace Seltefen.Core.Helper
{
    public static class JsonExtensions
    {
        // ExpandoConverter
        public static dynamic ToDynamic(this JToken token)
        {
            // A null token gives null instead of throwing.
            if (token == null)
            {
                return null;
            }

            if (token is JObject)
            {
                return token.ToObject<ExpandoObject>();
            }

            if (token is JArray)
            {
                // The array is converted element by element to ExpandoObject, so it is meant to
                // hold objects, and each item is then cast to dynamic.
                return token.ToObject<List<ExpandoObject>>().Cast<dynamic>().ToList();
            }

            if (token is JValue)
            {
                return ((JValue)token).Value;
            }

            // Any other token kind, such as a JProperty, ends here.
            throw new JsonSerializationException(string.Format("Token type not implemented: {0}", token));
        }
    }
}
