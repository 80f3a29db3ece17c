/*
 * Renders the admin editor panel for one flowchart operator that makes a JSON/REST call. The
 * operator id comes from `ViewBag.opData.operatorId`. ExecuteAsync writes three buttons (save,
 * duplicate, delete), a request-type select with GET, POST and PUT options, and inputs for URL,
 * user, password and raw POST data. It ends with an inline script. On page load, that script
 * copies the operator's stored `custom*` properties into the form. `saveData` writes the form
 * values back onto the same operator through the `$flowchart` plugin. The element ids in the
 * markup must match the ids the script reads, or values are silently lost.
 */
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;

    using Seltefen;
    using Seltefen.Base;
    using Seltefen.Base.Models.DB;
    
    #line default
    #line hidden
    
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("SHA256", "5d88aadc022795fdf22b7e24dc0dc0d3573288c26080bdd21ea23faefec33213", "/Areas/Admin/Views/Logic/OpCommandJsonRest.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum("SHA256", "51b3810be6dd92bcb02d0d30672b4b0b598436c93094607bb7b81c2cb51a7ae4", "/Areas/Admin/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadata("Identifier", "/Areas/Admin/Views/Logic/OpCommandJsonRest.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    #nullable restore
    internal sealed class Areas_Admin_Views_Logic_OpCommandJsonRest : Microsoft.AspNetCore.Mvc.Razor.RazorPage<System.Collections.Generic.List<CommandTemplate>>
    #nullable disable
    {
        /// <summary>
        /// Shared read-only value attributes for the three options, created once and reused on
        /// every render; each also feeds the matching option tag helper's `Value`.
        /// </summary>
        private static readonly Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "GET", Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "POST", Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "PUT", Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);

        /// <summary>
        /// The context of the option element being processed; each `Begin` replaces it and each
        /// `End` restores the enclosing one.
        /// </summary>
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Holds the rendered text of an attribute value written between
        /// `BeginWriteTagHelperAttribute` and `EndWriteTagHelperAttribute`.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use and then kept; it is bound to the page's writing-scope methods so
        /// each option's body is captured into that option's output instead of the page.
        /// </summary>
        private Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Reassigned with a fresh `OptionTagHelper` for each option, so it only ever refers to the
        /// option currently being rendered.
        /// </summary>
        private Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;

        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole panel in document order; each option goes through begin scope, create
        /// helper, set attributes, run, write output, end scope, and skipping `End` would leave
        /// later output in the wrong context.
        /// </summary>
        public async override System.Threading.Tasks.Task ExecuteAsync()
        {
            // Emits only this fragment, without any surrounding layout page.
            Layout = null;
            WriteLiteral("\r\n\r\n<h4>\r\n    <button class=\"btn btn-primary\" onclick=\"saveData()\" title=\"Übernehmen\"><span class=\"fa fa-save\"></span></button>\r\n    &nbsp;&nbsp;&nbsp;&nbsp;\r\n    <button class=\"btn btn-default\"");
            // Builds the duplicate button's onclick from the 4 parts that follow; with operatorId
            // 7 it becomes `duplicateOperator($flowchart.flowchart('getOperatorData', '7'))`. The
            // space comes from the second part's prefix, and only the id part is HTML-encoded.
            BeginWriteAttribute("onclick", " onclick=\"", 252, "\"", 350, 4);
            WriteAttributeValue("", 262, "duplicateOperator($flowchart.flowchart('getOperatorData',", 262, 57, true);
            WriteAttributeValue(" ", 319, "'", 320, 2, true);
            WriteAttributeValue("", 321, ViewBag.opData.operatorId, 321, 26, false);
            WriteAttributeValue("", 347, "'))", 347, 3, true);
            EndWriteAttribute();
            WriteLiteral(" title=\"Duplizieren\"><span class=\"fa fa-copy\"></span></button>\r\n    <button class=\"btn btn-danger\"");
            // The delete onclick joins 6 parts into `if(confirm('Wirklich')) {
            // $flowchart.flowchart('deleteOperator', '7')};` for id 7, so the operator is removed
            // only after the user confirms.
            BeginWriteAttribute("onclick", " onclick=\"", 449, "\"", 555, 6);
            WriteAttributeValue("", 459, "if(confirm('Wirklich'))", 459, 23, true);
            WriteAttributeValue(" ", 482, "{", 483, 2, true);
            WriteAttributeValue(" ", 484, "$flowchart.flowchart('deleteOperator',", 485, 39, true);
            WriteAttributeValue(" ", 523, "'", 524, 2, true);
            WriteAttributeValue("", 525, ViewBag.opData.operatorId, 525, 26, false);
            WriteAttributeValue("", 551, "')};", 551, 4, true);
            EndWriteAttribute();
            WriteLiteral(" title=\"Löschen\"><span class=\"fa fa-trash\"></span></button> \r\n    \r\n    Json/Rest aufruf\r\n</h4>\r\n\r\n<div class=\"row\">\r\n    <div class=\"col-md-6\">\r\n        <label>Typ</label>\r\n        <select id=\"pickerRequestType\" class=\"form-control\">\r\n            ");
            // Starts the GET option; the lambda supplies its body text and runs only if no tag
            // helper has already set the content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5d88aadc022795fdf22b7e24dc0dc0d3573288c26080bdd21ea23faefec332136714", async() => {
                WriteLiteral("GET");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            // Nothing is written between begin and end, so the buffer is empty and `selected` is
            // added minimized, making GET the option selected in the markup.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __tagHelperExecutionContext.AddHtmlAttribute("selected", Html.Raw(__tagHelperStringValueBuffer), Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs the option helper first; the `IsContentModified` check then fills in the body
            // only when the helper left it untouched.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the option's scope and restores the outer context before the next literal is
            // written.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n            ");
            // Same sequence as GET but without `selected`, so POST is chosen only when stored data
            // or the user sets it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5d88aadc022795fdf22b7e24dc0dc0d3573288c26080bdd21ea23faefec332138217", async() => {
                WriteLiteral("POST");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n            ");
            // PUT option, built the same way as POST.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5d88aadc022795fdf22b7e24dc0dc0d3573288c26080bdd21ea23faefec332139410", async() => {
                WriteLiteral("PUT");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Writes the form fields whose ids (`pickerRequestType`, `valUrl`, `valUser`,
            // `valPass`, `valPostDataRaw`) the script reads and fills, plus help text listing the
            // `###...###` placeholder syntax.
            WriteLiteral("\r\n        </select>\r\n\r\n        <label>URL</label>\r\n        <input id=\"valUrl\" name=\"valUrl\" class=\"valUrl form-control\" type=\"text\" />\r\n\r\n        <label>Benutzer</label>\r\n        <input id=\"valUser\" name=\"valUser\" class=\"valUser form-control\" type=\"text\" />\r\n\r\n        <label>Passwort</label>\r\n        <input id=\"valPass\" name=\"valPass\" class=\"valPass form-control\" type=\"text\" />\r\n    </div>\r\n    <div class=\"col-md-6\">\r\n        <label>POST Json-Data (Raw)</label>\r\n        <textarea id=\"valPostDataRaw\" name=\"valPostDataRaw\" rows=\"5\" class=\"valPostDataRaw form-control\"></textarea>\r\n        <label>Platzhalter</label>\r\n        <div>###VALUE### (= Eingangwert falls vorhanden)</div>\r\n        <label>Letzter Wert von Commands</label>\r\n        <div>\r\n            ###Type|Command|DeviceID### (=Eingangwert falls vorhanden)<br />\r\n            ###Plugin.KNX|0/0/1|0### <small>true/false/23.234/text etc.</small>\r\n        </div>\r\n    </div>\r\n    \r\n</div>\r\n\r\n<br />\r\n\r\n\r\n<script>    \r\n    function saveData() {\r\n\r\n       \r\n       ");
            // `saveData` starts from the operator's existing data object, so properties this form
            // does not edit are kept, and it overwrites only the five `custom*` fields.
            WriteLiteral(" var curr = getData();\r\n        curr.customPickerRequestType = $(\"#pickerRequestType\").val();        \r\n        curr.customValUser = $(\"#valUser\").val();\r\n        curr.customValPass = $(\"#valPass\").val();\r\n        curr.customValUrl = $(\"#valUrl\").val();\r\n        curr.customValPostDataRaw = $(\"#valPostDataRaw\").val();\r\n        \r\n        $flowchart.flowchart('setOperatorData', '");
            // The id is written HTML-encoded into a single-quoted JavaScript string, so
            // `setOperatorData` targets the same operator whose panel this is.
            Write(ViewBag.opData.operatorId);
            WriteLiteral("', curr);\r\n\r\n        //$flowchart.flowchart('setOperatorTitle', '");
            Write(ViewBag.opData.operatorId);
            // After storing, the operator is unselected, and the new data is logged to the browser
            // console.
            WriteLiteral("', $(\"#pickerCmd option:selected\").text());\r\n\r\n        $flowchart.flowchart('unselectOperator');\r\n\r\n        console.log(curr); \r\n    }\r\n    function getData(fillforms)\r\n    {\r\n        var curr = $flowchart.flowchart('getOperatorData', '");
            Write(ViewBag.opData.operatorId);
            // With `fillforms` true, `getData` copies stored values into the form. The request
            // type is applied only when it is defined and non-empty, so a new operator keeps GET.
            // It always returns the live operator data object.
            WriteLiteral("');\r\n        if (fillforms)\r\n        {\r\n            if (typeof curr.customPickerRequestType !== \"undefined\" && curr.customPickerRequestType.length > 0)\r\n                $(\"#pickerRequestType\").val(curr.customPickerRequestType);\r\n            $(\"#valUser\").val(curr.customValUser);\r\n            $(\"#valPass\").val(curr.customValPass);\r\n            $(\"#valUrl\").val(curr.customValUrl);\r\n            $(\"#valPostDataRaw\").val(curr.customValPostDataRaw);\r\n\r\n            console.log(curr);           \r\n        }\r\n        return curr;\r\n    }\r\n    \r\n    \r\n    $(function () {\r\n        getData(true);\r\n    });\r\n\r\n</script>\r\n");
        }
        #pragma warning restore 1998

        /// <summary>
        /// Properties marked `RazorInject` are assigned by the view activator before `ExecuteAsync`
        /// runs; their setters are private, so nothing else replaces them.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// `Html` is typed to this page's model, a list of `CommandTemplate`, and is also used in
        /// the `selected` attribute step to wrap the empty buffer as raw HTML.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInject]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<System.Collections.Generic.List<CommandTemplate>> Html { get; private set; }
    }
}
