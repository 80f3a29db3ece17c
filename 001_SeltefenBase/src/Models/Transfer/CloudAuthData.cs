/*
 * Cloud account data: a licence entry with ArticleType, ArticleName, ValidUntil and Lic, and a
 * user's CustomerID with TokenCC.
 */
using System;

namespace Seltefen.Base.Models.Transfer
{
    public class CloudAuthUserArticleLic
    {
        public int ArticleType { get; set; }
        public string ArticleName { get; set; }
        public DateTime ValidUntil { get; set; }
        public string Lic { get; set; }
    }

    public class CloudAuthUserdata
    {
        public string CustomerID { get; set; }
        public string TokenCC { get; set; }
    }
}
