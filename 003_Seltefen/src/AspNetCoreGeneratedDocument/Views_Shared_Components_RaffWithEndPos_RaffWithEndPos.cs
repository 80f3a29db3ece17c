/*
 * Renders the HTML for one widget card from a Widget model and values placed in ViewBag by its
 * caller. Config 1 supplies the heading text and config 3 picks the button layout. ViewBag
 * supplies the last-change timestamps, the two end-position flags and the four link targets. The
 * markup is a label row, an optional timestamp row, then a control box with up and down links
 * followed by either one or two further links.
 */
using System.Linq;
using System.Threading.Tasks;
using Seltefen.Base.Models.DB;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.Hosting;
using Microsoft.Extensions.Localization;

namespace AspNetCoreGeneratedDocument
{
    /// <summary>
    /// The Identifier value ties this page class to its view path, which is how the view is looked
    /// up when the component is rendered.
    /// </summary>
    [RazorCompiledItemMetadata("Identifier", "/Views/Shared/Components/RaffWithEndPos/RaffWithEndPos.cshtml")]
    internal sealed class Views_Shared_Components_RaffWithEndPos_RaffWithEndPos : RazorPage<Widget>
    {
        /// <summary>
        /// Markup is written strictly in source order with no awaits, so moving any Write call
        /// moves that fragment in the output.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Config 3 ("Stop- statt Lamellen-Buttons") replaces the two slat buttons with one stop
            // button. Only the exact string "1" turns this on; a missing entry or any other value
            // counts as off.
            WidgetConfig stopButtonConfig = Model.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 3);
            bool showStopButton = stopButtonConfig != null && stopButtonConfig.Value == "1";

            WriteLiteral("<div");
            BeginWriteAttribute("class", " class=\"", 500, "\"", 540, 3);
            WriteAttributeValue("", 508, "widget", 508, 6, true);
            WriteAttributeValue(" ", 514, "widgetid", 515, 9, true);
            // The widget ID is appended with an empty prefix, so it joins the previous token:
            // WidgetID 7 yields class "widget widgetid7".
            WriteAttributeValue("", 523, Model.WidgetID, 523, 17, false);
            EndWriteAttribute();
            WriteLiteral(">\r\n    <div");
            BeginWriteAttribute("class", " class=\"", 552, "\"", 650, 3);
            WriteAttributeValue("", 560, "widgetinnerborder", 560, 17, true);
            WriteAttributeValue(" ", 577, "widgetdefheight", 578, 16, true);
            // The label is vertically centred only when there is no timestamp row beneath it; with
            // a timestamp the empty string leaves just a trailing space in the class list.
            WriteAttributeValue(" ", 593, ViewBag.LastValueChanged == null ? "widgetvcenter" : "", 594, 56, false);
            EndWriteAttribute();
            WriteLiteral(">\r\n        <div class=\"widgetofhidden\"><span>");
            // A config with ID 1 must exist, because Find returns null otherwise and reading Value
            // would throw. The value goes through Write, which HTML-encodes it.
            Write(Model.Configs.Find(x => x.WidgetTemplateConfigID == 1).Value);
            WriteLiteral("</span></div>\r\n");

            // The timestamp row appears only when LastValueChanged is set. The same value also
            // drives the centring choice above, so the two stay consistent.
            if (ViewBag.LastValueChanged != null)
            {
                WriteLiteral("            <div class=\"widgetofhidden smallwidgettxt\"");
                BeginWriteAttribute("title", " title=\"", 897, "\"", 945, 3);
                WriteAttributeValue("", 905, "Letzte", 905, 6, true);
                WriteAttributeValue(" ", 911, "Endlage", 912, 8, true);
                WriteAttributeValue(" ", 919, ViewBag.LastValueChanged, 920, 25, false);
                EndWriteAttribute();
                // The span holds two forms of the time: the ISO string in data-isodate and the
                // display string as its text.
                WriteLiteral(">\r\n                <span>\r\n                    <i class=\"icon icon-clock-on icon-small\"></i>&nbsp;\r\n                    <span class=\"torelativetime\" data-isodate=\"");
                Write(ViewBag.LastValueChangedISO);
                WriteLiteral("\">");
                Write(ViewBag.LastValueChanged);
                WriteLiteral("</span>\r\n                </span>\r\n            </div>\r\n");
            }

            WriteLiteral("\r\n            <div class=\"widgetcontrolbox\">\r\n                <a");
            BeginWriteAttribute("class", " class=\"", 1293, "\"", 1374, 4);
            WriteAttributeValue("", 1301, "btn", 1301, 3, true);
            WriteAttributeValue(" ", 1304, "btn-default", 1305, 12, true);
            WriteAttributeValue(" ", 1316, "btn-w-icon", 1317, 11, true);
            // The up button gets stateOn only when EndPosTop equals the string "true". A null or
            // any other value adds nothing.
            WriteAttributeValue(" ", 1327, ViewBag.EndPosTop == "true" ? "stateOn" : "", 1328, 46, false);
            EndWriteAttribute();
            BeginWriteAttribute("href", " href=\"", 1375, "\"", 1398, 1);
            // The link target comes straight from ViewBag, so the caller decides which URL the up
            // button calls.
            WriteAttributeValue("", 1382, ViewBag.DriveUp, 1382, 16, false);
            EndWriteAttribute();
            WriteLiteral("><i class=\"icon icon-arrow-up\"></i></a>\r\n                <a");
            BeginWriteAttribute("class", " class=\"", 1458, "\"", 1551, 5);
            WriteAttributeValue("", 1466, "space1px", 1466, 8, true);
            WriteAttributeValue(" ", 1474, "btn", 1475, 4, true);
            WriteAttributeValue(" ", 1478, "btn-default", 1479, 12, true);
            WriteAttributeValue(" ", 1490, "btn-w-icon", 1491, 11, true);
            // The down button mirrors the up button, using EndPosBottom for its state and
            // DriveDown for its link.
            WriteAttributeValue(" ", 1501, ViewBag.EndPosBottom == "true" ? "stateOn" : "", 1502, 49, false);
            EndWriteAttribute();
            BeginWriteAttribute("href", " href=\"", 1552, "\"", 1577, 1);
            WriteAttributeValue("", 1559, ViewBag.DriveDown, 1559, 18, false);
            EndWriteAttribute();
            WriteLiteral("><i class=\"icon icon-arrow-down\"></i></a>\r\n\r\n");

            // With the stop button, a single BladeDown link is rendered. Otherwise both a BladeUp
            // and a BladeDown link appear, each with a different icon.
            if (showStopButton)
            {
                // In this layout the single button uses the BladeDown link rather than BladeUp,
                // shown with a different icon.
                WriteLiteral("                    <a class=\"space1px btn btn-default btn-w-icon\"");
                BeginWriteAttribute("href", " href=\"", 1748, "\"", 1773, 1);
                WriteAttributeValue("", 1755, ViewBag.BladeDown, 1755, 18, false);
                EndWriteAttribute();
                WriteLiteral("><i class=\"icon icon-roller-off\"></i></a>\r\n");
            }
            else
            {
                WriteLiteral("                    <a class=\"space1px btn btn-default btn-w-icon\"");
                BeginWriteAttribute("href", " href=\"", 1943, "\"", 1966, 1);
                WriteAttributeValue("", 1950, ViewBag.BladeUp, 1950, 16, false);
                EndWriteAttribute();
                WriteLiteral("><i class=\"icon icon-arrow-out\"></i></a>\r\n                    <a class=\"space1px btn btn-default btn-w-icon\"");
                BeginWriteAttribute("href", " href=\"", 2075, "\"", 2100, 1);
                WriteAttributeValue("", 2082, ViewBag.BladeDown, 2082, 18, false);
                EndWriteAttribute();
                WriteLiteral("><i class=\"icon icon-arrow-in\"></i></a>\r\n");
            }

            // Closes the control box, then the inner border div, then the outer widget div,
            // matching the order they were opened.
            WriteLiteral("\r\n            </div>\r\n\r\n    </div>\r\n</div>\r\n");
        }

        /// <summary>
        /// These injected properties are set on the page before ExecuteAsync runs. The private
        /// setters keep them read-only to the markup code.
        /// </summary>
        [RazorInject]
        public IStringLocalizer<Seltefen.LocalSharedResources> L { get; private set; }

        [RazorInject]
        public IViewLocalizer _VL { get; private set; }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<Widget> Html { get; private set; }
    }
}
