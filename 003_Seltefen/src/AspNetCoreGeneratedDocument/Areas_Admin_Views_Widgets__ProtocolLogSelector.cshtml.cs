/*
 * Renders one block per distinct log key, with a checkbox, the key's row count and a title box,
 * followed by a script that keeps the admin's choice and a hidden field in step. The server counts
 * the keys once when the page renders, and the HTML class and name of each entry carry its key. In
 * the browser, Json2Form reads the saved JSON and ticks the matching entries when the page loads.
 * After that, every edit runs Form2Json, which rebuilds the JSON from the ticked entries.
 */
#pragma warning disable 1591
#nullable restore
namespace AspNetCoreGeneratedDocument
{
#line 2 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using System.Collections.Generic;

#line default
#line hidden

#line 3 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using System.Linq;

#line default
#line hidden

#line 4 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using System.Threading.Tasks;

#line default
#line hidden

#line 5 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden

#line 6 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden

#line 7 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.ViewFeatures;

#line default
#line hidden

#line 8 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.ViewFeatures.Buffers;

#line default
#line hidden

#line 9 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Seltefen.Base;

#line default
#line hidden

#line 11 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Seltefen.Base.Models;

#line default
#line hidden

#line 15 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Seltefen.Base.Models.DB;

#line default
#line hidden

#line 1 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
using System.Text.Json;

#line default
#line hidden

#line 19 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Newtonsoft.Json;

#line default
#line hidden

#line 20 "{proj_basedir}/Areas/Admin/Views/_ViewImports.cshtml"
using Seltefen.Core.Service;

#line default
#line hidden

using Microsoft.EntityFrameworkCore;
    /// <summary>
    /// Partial view for choosing which logged keys the protocol widget lists, each with a title.
    /// Its string model is the id of the form field that stores the choice as JSON.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"7a7376a7659fe6c92d2b35215f8b13a1147d9ac4719967f3206e1a4a2e52bdc8", @"/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"51b3810be6dd92bcb02d0d30672b4b0b598436c93094607bb7b81c2cb51a7ae4", @"/Areas/Admin/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Widgets__ProtocolLogSelector : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
#nullable restore
#line 1 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
string

#line default
#line hidden
#nullable disable
    >
    {
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// Writes the markup in a fixed order: it runs the count query, then writes one entry per
        /// key and finally the script. Nothing in it is awaited, so the whole method runs
        /// synchronously.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 1 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
 
    // The raw SQL groups the Logs table by Key and names the count ValAsInt so it fits a column of
    // the Logs entity set. The projection then keeps only those two values, and ToList runs the
    // query once per render. For example, three rows with key cpu and one with key mem give (cpu,
    // 3) and (mem, 1). An empty table gives no entries, so only the wrapper div and the script are
    // written.
    var logCounts = dbLogsContext.Logs.FromSqlRaw("SELECT Key, Count(Key) AS ValAsInt FROM Logs GROUP BY Key").Select(t => new { t.Key, t.ValAsInt }).ToList();




#line default
#line hidden
#nullable disable

            WriteLiteral("\r\n<div>\r\n\r\n");
#nullable restore
#line 14 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
     // Each iteration writes one outer div whose classes, checkbox, label text and title box all
     // come from the same key.
     foreach (var item in logCounts)
    {

#line default
#line hidden
#nullable disable
            WriteLiteral("        <div");
            // Builds the class attribute from three values. For key cpu it writes class="lllentry
            // lllentry-cpu". Form2Json selects entries by the first class, and Json2Form finds a
            // saved key through the second.
            BeginWriteAttribute("class", " class=\"", 462, "\"", 496, 3);
            WriteAttributeValue("", 470, "lllentry", 470, 8, true);
            WriteAttributeValue(" ", 478, "lllentry-", 479, 10, true);
#nullable restore
#line 16 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
// The final false argument makes the key HTML-encoded inside the attribute.
WriteAttributeValue("", 488, item.Key, 488, 8, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Any change to the checkbox calls Form2Json, so the stored JSON follows every tick
            // and untick straight away.
            WriteLiteral(">\r\n            <input type=\"checkbox\" class=\"chartkey\" onchange=\"Form2Json()\"");
            BeginWriteAttribute("name", " name=\"", 574, "\"", 589, 1);
#nullable restore
#line 17 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
// The key goes into the checkbox name because Form2Json reads it back with prop("name") as the
// entry's "key".
WriteAttributeValue("", 581, item.Key, 581, 8, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" /> ");
#nullable restore
#line 17 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
                                                                               Write(item.Key);

#line default
#line hidden
#nullable disable
            WriteLiteral(" (");
#nullable restore
#line 17 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
                                                                                            // Together with the literals around it, this gives
                                                                                            // visible text such as "cpu (3 Einträge)".
                                                                                            Write(item.ValAsInt);

#line default
#line hidden
#nullable disable
            // The configblock div holds the title box. The script shows it only while the entry's
            // checkbox is ticked.
            WriteLiteral(" Einträge)\r\n            <div class=\"configblock\">\r\n                <div class=\"input-group\">\r\n                    <span class=\"input-group-addon\">Titel</span>\r\n                    <input type=\"text\" class=\"form-control chartlabel\"");
            BeginWriteAttribute("value", " value=\"", 847, "\"", 863, 1);
#nullable restore
#line 20 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
// The title box starts out holding the key, so an entry ticked for the first time gets its key as
// its label until the admin changes it.
WriteAttributeValue("", 855, item.Key, 855, 8, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" onchange=\"Form2Json()\"");
            // This attribute has zero values, so it writes placeholder="".
            BeginWriteAttribute("placeholder", " placeholder=\"", 887, "\"", 901, 0);
            EndWriteAttribute();
            WriteLiteral(">\r\n                </div>\r\n            </div>\r\n        </div>\r\n");
#nullable restore
#line 26 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
    }

#line default
#line hidden
#nullable disable
            // Form2Json walks every entry in document order, showing the title block of ticked
            // ones and hiding the rest. It collects {key, label} pairs and serializes them. For
            // example, cpu ticked with title CPU and mem unticked give
            // [{"key":"cpu","label":"CPU"}].
            WriteLiteral("</div>\r\n<script>\r\n    \r\n\r\n    function Form2Json() {\r\n        var chartData = [];\r\n\r\n        $(\".lllentry\").each(function () {\r\n            var chartkey = $(this).find(\".chartkey\");\r\n            if (chartkey.is(\':checked\')) {\r\n                $(this).find(\".configblock\").show();\r\n                \r\n                var chartEntry = {};\r\n                chartEntry[\"key\"] = chartkey.prop(\"name\");\r\n                chartEntry[\"label\"] = $(this).find(\".chartlabel\").val();              \r\n                chartData.push(chartEntry);\r\n\r\n                \r\n            }\r\n            else\r\n            {\r\n                $(this).find(\".configblock\").hide();\r\n            }\r\n        });\r\n\r\n        var jsonstring = JSON.stringify(chartData);\r\n        $(\"#");
#nullable restore
#line 55 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
      // The model string becomes the id in the #selector, so it must equal the id of the field
      // that holds the JSON.
      Write(Model);

#line default
#line hidden
#nullable disable
            // Json2Form first hides every title block so that only the saved entries open, then
            // parses the field's current value.
            WriteLiteral("\").val(jsonstring);\r\n    }\r\n\r\n    function Json2Form() {\r\n        $(\".configblock\").hide();\r\n        var result = JSON.parse($(\"#");
#nullable restore
#line 59 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
                            Write(Model);

#line default
#line hidden
#nullable disable
            // Each saved pair looks up its entry by the lllentry- class, ticks it and restores its
            // label. A saved key with no entry matches nothing, so those calls have no effect. The
            // defer helper checks for jQuery every 50 ms before running Json2Form once. Json2Form
            // does not call Form2Json, so the field keeps its loaded text until the first edit.
            WriteLiteral("\").val());\r\n        for (var k in result) {\r\n            var item = $(\".lllentry-\" + result[k][\"key\"]);            \r\n            if (item) {\r\n                item.find(\".configblock\").show();\r\n\r\n                item.find(\".chartkey\").prop(\'checked\', true);\r\n                item.find(\".chartlabel\").val(result[k][\"label\"]);            \r\n            }\r\n            \r\n        }\r\n    }\r\n\r\n    function defer(method) {\r\n        if (window.jQuery) {\r\n            method();\r\n        } else {\r\n            setTimeout(function () { defer(method) }, 50);\r\n        }\r\n    }\r\n    defer(function () {\r\n        Json2Form();\r\n        \r\n        \r\n        \r\n    });\r\n</script>");
        }
        #pragma warning restore 1998
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Seltefen.Core.Service.DBLogsContext dbLogsContext { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        #nullable disable
        #nullable restore
        /// <summary>
        /// The HTML helper is typed to the page's string model. Like the other injected helpers, it
        /// is set when the page is activated.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<
#nullable restore
#line 1 "{proj_basedir}/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml"
string

#line default
#line hidden
#nullable disable
        > Html { get; private set; }
    }
}
#pragma warning restore 1591
