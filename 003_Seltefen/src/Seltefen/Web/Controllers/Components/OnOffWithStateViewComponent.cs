/*
 * Builds the switch view's data: the on and off command links, the on state, and the time of the
 * last change both for display and in ISO form.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Core.Helper;

namespace Seltefen.Web.Controllers.Components
{
    /// <summary>
    /// On/off switch (template 20): the state is the first receive command's last value, the
    /// buttons send "true" and "false" through the first send command.
    /// </summary>
    public class OnOffWithStateViewComponent : ViewComponent
    {
        public OnOffWithStateViewComponent(ISeltefenService service)
        {
        }

        public async Task<IViewComponentResult> InvokeAsync(Widget widget)
        {
            // Takes the first command of each ordered list. Either may be null, and then both
            // links do nothing.
            CommandTemplate sct = widget.AssignedSendCommandsOrdered().FirstOrDefault()?.CommandTemplate;
            CommandTemplate rct = widget.AssignedReceiveCommandsOrdered().FirstOrDefault()?.CommandTemplate;
            ViewBag.CmdOn = Utils.CommandItemToJSUrl(sct, "true");
            ViewBag.CmdOff = Utils.CommandItemToJSUrl(sct, "false");
            // ToLower makes "True" count as on. A missing receive command or a null value shows
            // off.
            ViewBag.State = rct?.LastValue?.ToLower() == "true";
            // Shown as day.month.year with 24-hour time. It is null when no change time is known.
            ViewBag.LastValueChanged = rct?.LastValueChanged?.ToLocalDT().ToString("dd.MM.yyyy HH:mm:ss");
            // Invariant culture and the K offset give a fixed ISO form with milliseconds that a
            // script can parse whatever the server culture is.
            ViewBag.LastValueChangedISO = rct?.LastValueChanged?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture);
            return await Task.FromResult(View("OnOffWithState", widget));
        }
    }
}
