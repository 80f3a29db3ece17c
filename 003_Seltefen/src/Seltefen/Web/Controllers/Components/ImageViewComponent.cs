using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;

namespace Seltefen.Web.Controllers.Components
{
    /// <summary>
    /// Single image (template 110). On the page DataContainer is empty and the view loads itself
    /// through RenderWidget with "loadimage"; then it holds the image (URL or data URL, none when
    /// it can't be had), which is loaded again every config-3 seconds.
    /// </summary>
    public class ImageViewComponent : ViewComponent
    {
        public ImageViewComponent(ISeltefenService service)
        {
        }

        public async Task<IViewComponentResult> InvokeAsync(Widget widget)
        {
            int.TryParse(widget.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 3)?.Value, out int seconds);
            ViewBag.RefreshSeconds = seconds;
            ViewBag.Image = widget.DataContainer as string;
            ViewBag.Loaded = Request.Query["args"].Contains("loadimage");
            return await Task.FromResult(View("Image", widget));
        }
    }
}
