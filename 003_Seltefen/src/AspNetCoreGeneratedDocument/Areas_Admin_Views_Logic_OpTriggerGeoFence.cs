/*
 * Renders an editing panel for one flowchart operator: a toolbar with apply, duplicate and delete
 * buttons, a user dropdown filled from the model's AuthUser list, and inline scripts that read and
 * write that operator's data. Every reference to the operator comes from
 * ViewBag.opData.operatorId, which is written into the button handlers and each $flowchart call,
 * so they all address the same operator. When the page is ready, getData(true) preselects the
 * stored user. saveData then stores the chosen option's value as customGeoUser and sets the
 * option's text as the operator title.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Seltefen.Base.Models.DB;
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"3f1d0203f9dff1728d25bf9480f5fd78562538a648177bdfdd7a8454e8564ec1", @"/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"51b3810be6dd92bcb02d0d30672b4b0b598436c93094607bb7b81c2cb51a7ae4", @"/Areas/Admin/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml")]
    #nullable restore
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Logic_OpTriggerGeoFence : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<System.Collections.Generic.List<Seltefen.Base.Models.DB.AuthUser>>
    #nullable disable
    {
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        /// <summary>
        /// Built on first access and reused afterwards, bound to the page's
        /// Start/EndTagHelperWritingScope so each tag helper's child content is buffered rather
        /// than written straight to the output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// The view activator fills these properties before ExecuteAsync runs; this class only
        /// reads them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<System.Collections.Generic.List<Seltefen.Base.Models.DB.AuthUser>> Html { get; private set; }
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // With no layout, the response is just this markup, usable as a fragment placed inside
            // another page.
            Layout = null;
            WriteLiteral("\r\n\r\n<h4>\r\n    <button class=\"btn btn-primary\" onclick=\"saveData()\" title=\"Übernehmen\"><span class=\"fa fa-save\"></span></button>\r\n    &nbsp;&nbsp;&nbsp;&nbsp;\r\n    <button class=\"btn btn-default\"");
            // The last argument is the number of WriteAttributeValue calls before
            // EndWriteAttribute, four here; a value added or removed must change this count.
            BeginWriteAttribute("onclick", " onclick=\"", 244, "\"", 342, 4);
            WriteAttributeValue("", 254, "duplicateOperator($flowchart.flowchart('getOperatorData',", 254, 57, true);
            WriteAttributeValue(" ", 311, "\'", 312, 2, true);
#nullable restore
#line 11 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
// For operatorId "op7" the four parts give
// onclick="duplicateOperator($flowchart.flowchart('getOperatorData', 'op7'))", because the
// preceding part supplies the space and opening quote and the next part closes quote and both
// parentheses.
WriteAttributeValue("", 313, ViewBag.opData.operatorId, 313, 26, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 339, "\'))", 339, 3, true);
            EndWriteAttribute();
            WriteLiteral(" title=\"Duplizieren\"><span class=\"fa fa-copy\"></span></button>\r\n    <button class=\"btn btn-danger\"");
            // Six parts follow; for operatorId "op7" they produce "if(confirm('Wirklich')) {
            // $flowchart.flowchart('deleteOperator', 'op7')};", so the operator is deleted only
            // after the browser's confirm dialog returns true.
            BeginWriteAttribute("onclick", " onclick=\"", 441, "\"", 547, 6);
            WriteAttributeValue("", 451, "if(confirm(\'Wirklich\'))", 451, 23, true);
            WriteAttributeValue(" ", 474, "{", 475, 2, true);
            WriteAttributeValue(" ", 476, "$flowchart.flowchart(\'deleteOperator\',", 477, 39, true);
            WriteAttributeValue(" ", 515, "\'", 516, 2, true);
#nullable restore
#line 13 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
WriteAttributeValue("", 517, ViewBag.opData.operatorId, 517, 26, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 543, "\')};", 543, 4, true);
            EndWriteAttribute();
            WriteLiteral(" title=\"Löschen\"><span class=\"fa fa-trash\"></span></button>\r\n    Person Position <small");
            // A count of zero writes only the prefix and suffix, so the tag gets an empty class=""
            // attribute; the style attribute below works the same way.
            BeginWriteAttribute("class", " class=\"", 635, "\"", 643, 0);
            EndWriteAttribute();
            WriteLiteral(">Wird ausgelöst, wenn die Person den Ort wechselt. Nur wenn in App aktiviert.</small>\r\n</h4>\r\n\r\n<div class=\"input-group\"");
            BeginWriteAttribute("style", " style=\"", 764, "\"", 772, 0);
            EndWriteAttribute();
            WriteLiteral(">\r\n    <span class=\"input-group-addon\" id=\"basic-addon1\" style=\"min-width:180px\">Benutzer</span>\r\n    <select id=\"geoUser\" class=\"selectpicker\" data-width=\"auto\">\r\n");
#nullable restore
#line 20 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
         // Each user becomes one option; an empty list yields a select with no options, and a null
         // Model throws when foreach starts.
         foreach (AuthUser usr in Model)
        {

#line default
#line hidden
#nullable disable
            WriteLiteral("        ");
            // Opens a tag helper scope for this option; the lambda writes the username as its
            // content but only runs if that content is requested later.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "3f1d0203f9dff1728d25bf9480f5fd78562538a648177bdfdd7a8454e8564ec16500", async() => {
#nullable restore
#line 22 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
                                           Write(usr.Username);

#line default
#line hidden
#nullable disable
            }
            );
            // A new OptionTagHelper is created on each pass, so the field only holds the instance
            // for the current user.
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            // Output written between Begin and EndWriteTagHelperAttribute is captured as a string,
            // making the user's AuthUserID the option's value attribute.
            BeginWriteTagHelperAttribute();
#nullable restore
#line 22 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
                                WriteLiteral(usr.AuthUserID);

#line default
#line hidden
#nullable disable
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = __tagHelperStringValueBuffer;
            __tagHelperExecutionContext.AddTagHelperAttribute("value", __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If the tag helper left the content unchanged, the lambda above is run here so the
            // username appears inside the option.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Each Begin must be matched by End in the same pass, otherwise the next option's
            // scope would be nested inside this one.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
        }

#line default
#line hidden
#nullable disable
            // saveData first logs the operator ID and then merges the selection into the data
            // getData returns, so fields already stored on the operator are kept.
            WriteLiteral("    </select>\r\n</div>\r\n\r\n<script>\r\n\r\n\r\n    function saveData() {\r\n\r\n        console.log(\'");
#nullable restore
#line 32 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
                 Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
            // customGeoUser gets the option value (the AuthUserID), while the title set below gets
            // the option text (the username); the operator is unselected afterwards.
            WriteLiteral("\');\r\n        \r\n        var curr = getData();\r\n        curr.customGeoUser = $(\"#geoUser option:selected\").val();        \r\n        \r\n\r\n        $flowchart.flowchart(\'setOperatorData\', \'");
#nullable restore
#line 38 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
                                           Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
            WriteLiteral("\', curr);\r\n\r\n        $flowchart.flowchart(\'setOperatorTitle\', \'");
#nullable restore
#line 40 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
                                            Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
            // getData always returns the operator's current data; only when fillforms is truthy
            // does it also set the dropdown to the stored customGeoUser.
            WriteLiteral("\', $(\"#geoUser option:selected\").text());\r\n\r\n        $flowchart.flowchart(\'unselectOperator\');\r\n\r\n\r\n    }\r\n    function getData(fillforms)\r\n    {\r\n        var curr = $flowchart.flowchart(\'getOperatorData\', \'");
#nullable restore
#line 48 "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml"
                                                   Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
            // The selectpicker script comes after the select element, so the element already
            // exists when the plugin is applied.
            WriteLiteral("\');\r\n        if (fillforms)\r\n        {\r\n            $(\"#geoUser\").val(curr.customGeoUser);\r\n            console.log(curr.customNvt);\r\n            \r\n        }\r\n        return curr;\r\n    }\r\n    \r\n\r\n    \r\n    $(function () {\r\n        getData(true);\r\n    });\r\n\r\n</script>\r\n\r\n<script>\r\n    $(\'.selectpicker\').selectpicker({\r\n        style: \'btn-default\'\r\n    });\r\n</script>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
