#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.Extensions.Localization;
    using Seltefen;
    using Seltefen.Base;
    using Seltefen.Web;
    using Seltefen.Web.Models;
    using Seltefen.Web.Areas;
    using Seltefen.Base.Models;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Razor;
}
#pragma warning restore 1591
