using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;

namespace Seltefen.Web.Controllers.Components
{
    /// <summary>
    /// Logged values as a table (template 105); DataContainer is the JSON of one page of rows
    /// (data) and the number of the next page (nextpage), or data is an error text.
    /// </summary>
    public class ProtocolViewComponent : ViewComponent
    {
        public ProtocolViewComponent(ISeltefenService service)
        {
        }

        public async Task<IViewComponentResult> InvokeAsync(Widget widget)
        {
            ViewBag.Data = JObject.Parse(widget.DataContainer as string ?? "{}");
            return await Task.FromResult(View("Protocol", widget));
        }
    }
}
