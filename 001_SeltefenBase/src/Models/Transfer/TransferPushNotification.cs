/*
 * Push notification message: title, content, a Base64 image, encrypted and device push tokens,
 * extra data pairs and callback choices. Its reply carries a title and PCommand.
 */
using System;
using System.Collections.Generic;

namespace Seltefen.Base.Models.Transfer
{
    public class TransferPushNotification
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string ImageBase64 { get; set; }
        public string PushTokenEncrypted { get; set; }
        public string PushTokenDevice { get; set; }
        public Dictionary<string, string> Data { get; set; }
        /// <summary>
        /// Starts empty, while Data above has no initializer and may be null.
        /// </summary>
        public List<Tuple<string, string>> CallbackSelection { get; set; } = new List<Tuple<string, string>>();
    }

    public class TransferPushNotificationResponse
    {
        public string Title { get; set; }
        public string PCommand { get; set; }
    }
}
