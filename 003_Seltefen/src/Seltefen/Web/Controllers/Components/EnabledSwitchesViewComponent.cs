using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;

namespace Seltefen.Web.Controllers.Components
{
    /// <summary>
    /// Placeholder of the switched-on devices (template 21). FrontendGeneratorService replaces it
    /// with the switches that are on, so it is only rendered when none is on (or in edit mode).
    /// </summary>
    public class EnabledSwitchesViewComponent : ViewComponent
    {
        public EnabledSwitchesViewComponent(ISeltefenService service)
        {
        }

        public async Task<IViewComponentResult> InvokeAsync(Widget widget)
        {
            return await Task.FromResult(View("EnabledSwitches", widget));
        }
    }
}
