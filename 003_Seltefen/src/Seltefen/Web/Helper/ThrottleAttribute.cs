/*
 * Action filter that allows one request per name and client address within a time window. Any
 * further request in that window gets status 409 and an HTML message.
 */
using System.Net;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Caching.Memory;

namespace Seltefen.Web.Helper
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ThrottleAttribute : ActionFilterAttribute
    {
        public string Name { get; set; }
        public int Seconds { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Static, so every attribute instance and request shares one cache; the Name keeps
        /// separate actions apart.
        /// </summary>
        private static MemoryCache Cache { get; }
           = new MemoryCache(new MemoryCacheOptions());

        public override void OnActionExecuting(ActionExecutingContext c)
        {
            // If RemoteIpAddress is null, the key is just the name and a dash, so all such
            // requests share one slot.
            var key = string.Concat(Name, "-", c.HttpContext.Request.HttpContext.Connection.RemoteIpAddress);
            lock (Cache)
            {
                // The lock makes the lookup and insert atomic. The entry is only created on a miss
                // and expires at a fixed time, so blocked requests do not extend the window. With
                // Seconds 2, requests at 0 s and 2.5 s pass, while one at 1 s gets 409.
                if (!Cache.TryGetValue(key, out bool entry))
                {
                    // Create new cache entry.
                    var cacheEntryOptions = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(TimeSpan.FromSeconds(Seconds));
                    Cache.Set(key, true, cacheEntryOptions);
                }
                else
                {
                    var message = Message;
                    if (string.IsNullOrEmpty(message))
                    {
                        var geturl = c.HttpContext.Request.GetDisplayUrl();
                        // {n} is replaced with Seconds below, in a custom Message as well; the
                        // back link uses the HTML-encoded request URL.
                        message = "Zu viele Login-Versuche innerhalb von {n} Sekunden. <a href='" + WebUtility.HtmlEncode(geturl) + "'>Zur&uuml;ck</a>";
                    }
                    c.Result = new ContentResult()
                    {
                        ContentType = "text/html",
                        Content = message.Replace("{n}", Seconds.ToString())
                    };
                    c.HttpContext.Response.StatusCode = 409;
                }
            }
        }









    }
}
