namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;

    using Seltefen;
    using Seltefen.Web;
    using Seltefen.Web.Models;
    using Microsoft.AspNetCore.Razor;
}
