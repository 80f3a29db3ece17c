/*
 * Prepares the dropdown view's data: it parses the option lines, picks the current state and
 * builds the script link that sends the chosen value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Core.Helper;

namespace Seltefen.Web.Controllers.Components
{
    /// <summary>
    /// Selection menu (template 48): the options are the "Wert|Text" lines of config 4, the
    /// selected one is the receive command's last value or else config 3.
    /// </summary>
    public class DropdownViewComponent : ViewComponent
    {
        public DropdownViewComponent(ISeltefenService service)
        {
        }

        public async Task<IViewComponentResult> InvokeAsync(Widget widget)
        {
            // Only the first assigned send command and the first assigned receive command are
            // used. When none is assigned, sct or rct is null.
            CommandTemplate sct = widget.AssignedSendCommands.FirstOrDefault()?.CommandTemplate;
            CommandTemplate rct = widget.AssignedReceiveCommands.FirstOrDefault()?.CommandTemplate;
            // A missing config 4 gives no options. Example: the lines "1|On" and "2" give (1, On)
            // and (2, 2). "1|A|B" gives (1, A|B), because only the first bar splits the line.
            // Trimming also drops the "\r" of Windows line ends.
            string options = widget.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 4)?.Value ?? "";
            // A line without "|" shows its value as the text.
            ViewBag.Options = options.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(l => new KeyValuePair<string, string>(l.Split('|')[0], l.Contains('|') ? l.Substring(l.IndexOf('|') + 1) : l)).ToList();
            // If the receive command exists but has no last value, config 3 is used. Without
            // either, the state stays null.
            ViewBag.State = rct?.LastValue ?? widget.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 3)?.Value;
            Dictionary<string, string> pars = null;
            // Nvtd is added only when the send command defines a needed value type, and it travels
            // in ExtraArgs.
            if (sct != null && !string.IsNullOrEmpty(sct.NeededValueTypeDefinition))
            {
                pars = new Dictionary<string, string>() { { "Nvtd", sct.NeededValueTypeDefinition } };
            }
            // Without a send command, the link does nothing (javascript:void(0);).
            ViewBag.DropdownCmdLnk = Utils.CommandItemToJSUrl(sct, "' + value + '", false, pars);
            return await Task.FromResult(View("Dropdown", widget));
        }
    }
}
