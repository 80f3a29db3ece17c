/*
 * Renders simple widgets by choosing a view from the widget template ID. Text1, Spacer, TextWert3
 * and Link5 each map to a named view, and any other ID returns a plain text message that names the
 * ID. Only TextWert3 computes data. It reads the last value of the first receive command, formats
 * it by the template's value type, and passes it through an optional key-to-text table from the
 * widget configs. It then exposes the value and its change time through ViewBag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.Widgets;
using Microsoft.AspNetCore.Mvc;

namespace Seltefen.Web.Controllers.Components
{
  /// <summary>
  /// Text Widget
  /// 
  /// </summary>
  public class SimpleViewComponent : ViewComponent
  {
    /// <summary>
    /// Service
    /// </summary>
    /// <param name="service">The service.</param>
    public SimpleViewComponent(ISeltefenService service)
    {
    }

    /// <summary>
    /// The named views are returned directly; only the unknown-ID fallback goes through
    /// Task.FromResult.
    /// </summary>
    public async Task<IViewComponentResult> InvokeAsync(Widget widget)
    {
      if (widget.WidgetTemplate.WidgetTemplateID == (int)WidgetTypes.Text1)
      {
        return View("Text1", widget);
      }
      else if (widget.WidgetTemplate.WidgetTemplateID == (int)WidgetTypes.Spacer)
      {
        return View("Spacer1", widget);
      }
      else if (widget.WidgetTemplate.WidgetTemplateID == (int)WidgetTypes.TextWert3)
      {
        // With no receive command, State becomes an empty string and no timestamps are set.
        CommandTemplate ct = widget.AssignedReceiveCommands.FirstOrDefault()?.CommandTemplate;
        if (ct != null)
        {
          string val = ct.LastValue;
          // 2023-01-11 format for floats
          if (val != null)
          {
            if (ct.NeededValueType == WidgetValueTypes.Decimal)
            {
              // Commas become dots before parsing with the invariant culture, so "3,5" and "3.5"
              // both read as 3.5. Output uses the current culture, so 1234.5 prints as "1,234.50"
              // under an English culture. If parsing fails, the raw text stays.
              if (decimal.TryParse(val.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal f))
              {
                val = f.ToString("#,##0.00");
              }
            }
          }
          // 2023-02-28 for integers remove decimal digits
          if (val != null)
          {
            if (ct.NeededValueType == WidgetValueTypes.IntegerValue || ct.NeededValueType == WidgetValueTypes.Long || ct.NeededValueType == WidgetValueTypes.UInt32 || ct.NeededValueType == WidgetValueTypes.UInt16)
            {
              if (decimal.TryParse(val.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal test))
              {
                // Math.Round on decimal rounds midpoints to even, so 2.5 gives 2 and 3.5 gives 4.
                // The "0.##" format then prints no decimals.
                decimal numb = Math.Round(test, 0);
                val = numb.ToString("0.##");
              }
            }
          }
          // Null turns into "?" before the mapping step, so a mapper line keyed "?" can replace
          // it.
          if (val == null)
          {
            val = "?";
          }
          // 2023-01-17 for State we want to map the "Out" field of the NTD to this value
          {
            WidgetConfig wc = widget.Configs.FirstOrDefault((f) => { return f.WidgetTemplateConfigID == (int)WidgetConfigIDs.OptionsMapper; });
            if (wc != null && wc.Value != null)
            {
              try
              {
                // Each non-empty line has the form "key|text"; for example, "1|On" maps "1" to
                // "On". A line without '|' or a repeated key throws, and the catch leaves val
                // unchanged.
                Dictionary<string, string> map = wc.Value.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).ToDictionary((i) => i.Split('|')[0], (i) => i.Split('|')[1]);
                if (map.ContainsKey(val))
                {
                  val = map[val];
                }
              }
              catch (Exception ex)
              {
                Console.WriteLine("Error optionsmapper: " + ex.Message);
              }
            }
          }
          ViewBag.State = val;
          // The null-conditional calls leave both timestamps null when the template has no change
          // time.
          ViewBag.LastValueChanged = ct.LastValueChanged?.ToLocalDT().ToString("dd.MM.yyyy HH:mm:ss");
          ViewBag.LastValueChangedISO = ct.LastValueChanged?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture);
        }
        else
        {
          ViewBag.State = "";
        }
        return View("TextWert3", widget);
      }
      else if (widget.WidgetTemplate.WidgetTemplateID == (int)WidgetTypes.Link5)
      {
        return View("Link5", widget);
      }
      return await Task.FromResult<IViewComponentResult>(Content("Unknown WidgetTemplateID " + widget.WidgetTemplate.WidgetTemplateID.ToString() + " (SimpleViewComponent)"));
    }
  }
}
