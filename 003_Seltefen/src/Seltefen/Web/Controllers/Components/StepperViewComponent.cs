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
    /// Renders a whole number stepper. A received decimal is rounded before it is shown, so a last
    /// value of "2,6" shows as 3.
    /// </summary>
    public class StepperViewComponent : ViewComponent
    {
        /// <summary>
        /// The service is accepted for dependency injection but never used here.
        /// </summary>
        public StepperViewComponent(ISeltefenService service)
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
                // Blank device IDs are left out of the link parameters.
                if (!string.IsNullOrEmpty(ct.DeviceID))
                {
                    // The parameter key must match what the command URL builder and the receiver
                    // expect.
                    d.Add("DeviceID", ct.DeviceID);
                }
                // Nvtd is only sent when the template defines it.
                if (!string.IsNullOrEmpty(ct.NeededValueTypeDefinition))
                {
                    d.Add("Nvtd", ct.NeededValueTypeDefinition);
                }
            }

            //StepperCmdLnk is the command on post with the parameters
            ViewBag.StepperCmdLnk = Utils.CommandItemToJSUrl(ct, "' + value + '", jsNumber: false, otherPara: d);
            //State is set from the widget configuration
            ViewBag.State = Convert.ToInt64(widget.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 3)?.Value);

            //We explicitely look for the receive item in the view component, because a widget can have multiple receive items assiged
            Widget2ReceiveCommand w2rc = widget.AssignedReceiveCommands.FirstOrDefault();
            //The last value has to be number we can parse it, so the stepper only works with a number value as last value 
            if (w2rc != null && w2rc.CommandTemplate != null && w2rc.CommandTemplate.LastValue != null && !string.IsNullOrWhiteSpace(w2rc.CommandTemplate.LastValue) &&
                decimal.TryParse(w2rc.CommandTemplate.LastValue.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out decimal parsedValue))
            {
                //assign the viewbag values with the received values of the Receive Item
                ViewBag.State = Convert.ToInt64(Math.Round(parsedValue));
                // The timestamps are set only when the last value is numeric, so a non-numeric
                // value leaves them unset in the view.
                ViewBag.LastValueChanged = ct?.LastValueChanged?.ToLocalDT().ToString("dd.MM.yyyy HH:mm:ss");
                // The invariant culture keeps the ISO string stable whatever the server culture
                // is.
                ViewBag.LastValueChangedISO = ct?.LastValueChanged?.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture);
            }
            // The view name is explicit so it does not resolve to the component's default view.
            return await Task.FromResult(View<Widget>("Stepper", widget));
        }
    }
}
