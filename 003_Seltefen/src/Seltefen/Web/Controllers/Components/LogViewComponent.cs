/*
 * Hands the log rows of the widget's DataContainer to the Log view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;

namespace Seltefen.Web.Controllers.Components
{
    /// <summary>
    /// The last commands (template 50); DataContainer holds the service's LastLogs rows.
    /// </summary>
    public class LogViewComponent : ViewComponent
    {
        public LogViewComponent(ISeltefenService service)
        {
        }

        public async Task<IViewComponentResult> InvokeAsync(Widget widget)
        {
            // A missing DataContainer, or one of any other type, gives an empty list, so the view
            // always gets a list and never null.
            ViewBag.Rows = widget.DataContainer as List<List<string>> ?? new List<List<string>>();
            return await Task.FromResult(View("Log", widget));
        }
    }
}
