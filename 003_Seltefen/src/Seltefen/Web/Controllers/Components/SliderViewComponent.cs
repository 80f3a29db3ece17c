/*
 * Builds view data for the Slider100 view. The first receive command's last value becomes the
 * slider's integer state, which defaults to 0 when no usable value exists. The first send command
 * becomes a script URL whose value part is filled at run time from a script variable named value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using System.Linq;
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.Widgets;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Core.Helper;

namespace Seltefen.Web.Controllers.Components
{
  /// <summary>
  /// Slider to 100% widget
  /// 
  /// </summary>
  public class SliderViewComponent : ViewComponent
  {
    /// <summary>
    /// Service
    /// </summary>
    /// <param name="service">The service.</param>
    public SliderViewComponent(ISeltefenService service)
    {
    }

    public async Task<IViewComponentResult> InvokeAsync(Widget widget)
    {
      ViewBag.State = 0;
      CommandTemplate sct = widget.AssignedSendCommands.FirstOrDefault()?.CommandTemplate;
      Widget2ReceiveCommand rctw = widget.AssignedReceiveCommands.FirstOrDefault();
      // receive position value ?
      if (rctw != null && rctw.CommandTemplate != null && rctw.CommandTemplate.LastValue != null && !string.IsNullOrWhiteSpace(rctw.CommandTemplate.LastValue))
      {
        // Commas become dots before the parse. For example, "42,6" reads as 42.6 and rounds to 43,
        // while 42.5 rounds to even and gives 42. Text that does not parse leaves State at 0.
        if (decimal.TryParse(rctw.CommandTemplate.LastValue.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal val))
        {
          ViewBag.State = Convert.ToInt64(Math.Round(val));
        }
      }
#pragma warning disable CS8619 // Die Nullwerttypanmerkungen des Werts entsprechen nicht dem Zieltyp.
      // pars stays null unless the send template has a value type definition, which is then passed
      // under the key "Nvtd".
      Dictionary<string, string> pars = null;
      if (sct != null && !string.IsNullOrEmpty(sct.NeededValueTypeDefinition))
      {
        pars = new Dictionary<string, string>() { { "Nvtd", sct.NeededValueTypeDefinition } };
      }
      // The value argument closes and reopens a quoted script string, so the URL text takes the
      // script variable value where the command value goes.
      ViewBag.SliderCmdLnk = Utils.CommandItemToJSUrl(sct, "' + value + '", false, pars);
#pragma warning restore CS8619 // Die Nullwerttypanmerkungen des Werts entsprechen nicht dem Zieltyp.
      // Runs synchronously and wraps the view in an already completed task.
      return await Task.FromResult<IViewComponentResult>(View("Slider100", widget));
    }
  }
}
