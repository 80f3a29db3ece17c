using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Helper;
using Seltefen.Core.Helper;

namespace Seltefen.Web.Controllers.Components
{
    /// <summary>
    /// Renders a stepper widget whose value keeps two decimals, both in the shown state and in the
    /// value sent to the device.
    /// </summary>
    public class StepperDecimalViewComponent : ViewComponent
    {
        /// <summary>
        /// The service is accepted but not kept, because nothing in this component uses it.
        /// </summary>
        public StepperDecimalViewComponent(ISeltefenService service)
        {

        }
        // this view component renders the model of widget type stepper
        public async Task<IViewComponentResult> InvokeAsync(Widget widget)
        {
            //Initialize the viewbag with 0 this shows the state after page initial loading without any value
            ViewBag.State = 0;

            //We need a dictionary for all the paramter especially the custom ones, currently only the DeviceID is existing
            Dictionary<string, string> d = new Dictionary<string, string>();
            //Get the command template object from the assigned send command item wenn it exists
            var ct = widget.AssignedSendCommands.FirstOrDefault()?.CommandTemplate;
            //Fill the dictionary wit hthe values, at least NeededValueTypeDefinition is important
            if (ct != null)
            {
                // Empty IDs are skipped so the command link carries no blank DeviceID parameter.
                if (!string.IsNullOrEmpty(ct.DeviceID))
                {
                    d.Add("DeviceID", ct.DeviceID);
                }
                // Nvtd is only added when set, so the receiver only sees a value type definition
                // if the template defines one.
                if (!string.IsNullOrEmpty(ct.NeededValueTypeDefinition))
                {
                    // If both keys are set they are added once each, because the dictionary is new
                    // for every call.
                    d.Add("Nvtd", ct.NeededValueTypeDefinition);
                }
            }

            //StepperCmdLnk is the command on post with the parameters
            ViewBag.StepperCmdLnk = Utils.CommandItemToJSUrl(ct, "' + value.toFixed(2) + '", jsNumber: false, otherPara: d);
            //State is set from the widget configuration
            ViewBag.State = Convert.ToDecimal(widget.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 3)?.Value, CultureInfo.InvariantCulture);
            //StepValue is the step size of the widget from the configuration
            ViewBag.StepValue = widget.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 4).Value.Replace(",", ".");

            //We explicitely look for the receive item in the view component, because a widget can have multiple receive items assiged
            Widget2ReceiveCommand w2rc = widget.AssignedReceiveCommands.FirstOrDefault();
            //The last value has to be number we can parse it, so the stepper only works with a number value as last value 
            if (w2rc != null && w2rc.CommandTemplate != null && w2rc.CommandTemplate.LastValue != null && !string.IsNullOrWhiteSpace(w2rc.CommandTemplate.LastValue) &&
                decimal.TryParse(w2rc.CommandTemplate.LastValue.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal parsedValue))
            {
                //assign the viewbag values with the received values of the Receive Item
                ViewBag.State = parsedValue.ToString("N2");
                // Only set when the last value parsed as a number, so the view shows no change
                // time for text values. The time comes from the send template, not from the
                // receive template.
                ViewBag.LastValueChanged = ct?.LastValueChanged?.ToLocalDT().ToString("dd.MM.yyyy HH:mm:ss");
                // The ISO form keeps milliseconds and the offset, so client script can parse it
                // regardless of culture. For example, 2.5 seconds past a whole minute gives
                // ".500".
                ViewBag.LastValueChangedISO = ct?.LastValueChanged?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture);
            }
            // The result is already complete, so Task.FromResult only fits the async signature.
            return await Task.FromResult(View<Widget>("StepperDecimal", widget));
        }
    }
}
