/*
 * Prepares view data for the RaffWithEndPos view of one widget. The first two ordered send
 * commands become four script URLs, and the first two ordered receive commands supply two
 * end-position flags plus the newer of their change times. Each group of ViewBag entries is filled
 * only when its list holds at least two entries, so the view must cope with any of them being
 * absent. The injected service is not kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.Widgets;
using Seltefen.Core.Helper;
using Microsoft.AspNetCore.Mvc;

namespace Seltefen.Web.Controllers.Components
{
  /// <summary>
  /// Raffstore mit Endlagenmeldung
  /// 
  /// </summary>
  public class RaffWithEndPosViewComponent : ViewComponent
  {
    /// <summary>
    /// Service
    /// </summary>
    /// <param name="service">The service.</param>
    public RaffWithEndPosViewComponent(ISeltefenService service)
    {
    }

    /// <summary>
    /// Runs synchronously and wraps the view result in an already completed task.
    /// </summary>
    public async Task<IViewComponentResult> InvokeAsync(Widget widget)
    {
      List<Widget2SendCommand> sctw = widget.AssignedSendCommandsOrdered();
      List<Widget2ReceiveCommand> rctw = widget.AssignedReceiveCommandsOrdered();
      // send up/down
      if (sctw != null && sctw.Count >= 2)
      {
        CommandTemplate ct1 = sctw[0].CommandTemplate;
        CommandTemplate ct2 = sctw[1].CommandTemplate;
        // The first send template gives the drive URLs and the second gives the blade URLs. Each
        // pair differs only in the value argument: "true" for down and "false" for up.
        ViewBag.DriveDown = Utils.CommandItemToJSUrl(ct1, "true");
        ViewBag.DriveUp = Utils.CommandItemToJSUrl(ct1, "false");
        ViewBag.BladeDown = Utils.CommandItemToJSUrl(ct2, "true");
        ViewBag.BladeUp = Utils.CommandItemToJSUrl(ct2, "false");
      }
      // receive Endpos
      if (rctw != null && rctw.Count >= 2)
      {
        // MinValue stands for "no timestamp seen", so the check after both receive commands can
        // tell whether either one reported a change time.
        DateTime maxLVC = DateTime.MinValue;
        if (rctw[0] != null && rctw[0].CommandTemplate.LastValue != null)
        {
          // convert to lowercase, since it may be "True" or "true" (2023-03-31)
          ViewBag.EndPosTop = rctw[0].CommandTemplate.LastValue.ToLower();
          if (rctw[0].CommandTemplate.LastValueChanged.HasValue)
          {
            // Keeps the later change time of the two. For example, if top changed at 10:00 and
            // bottom at 10:05, the result is 10:05.
            if (maxLVC < rctw[0].CommandTemplate.LastValueChanged.Value)
            {
              maxLVC = rctw[0].CommandTemplate.LastValueChanged.Value;
            }
          }
        }
        if (rctw[1] != null && rctw[1].CommandTemplate.LastValue != null)
        {
          // convert to lowercase, since it may be "True" or "true" (2023-03-31)
          ViewBag.EndPosBottom = rctw[1].CommandTemplate.LastValue.ToLower();
          if (rctw[1].CommandTemplate.LastValueChanged.HasValue)
          {
            if (maxLVC < rctw[1].CommandTemplate.LastValueChanged.Value)
            {
              maxLVC = rctw[1].CommandTemplate.LastValueChanged.Value;
            }
          }
        }
        // Both strings are set together: a local display form, and an invariant ISO form with
        // milliseconds and the K zone suffix.
        if (maxLVC != DateTime.MinValue)
        {
          ViewBag.LastValueChanged = maxLVC.ToLocalDT().ToString("dd.MM.yyyy HH:mm:ss");
          ViewBag.LastValueChangedISO = maxLVC.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture);
        }
      }
      return await Task.FromResult<IViewComponentResult>(View("RaffWithEndPos", widget));
    }
  }
}
