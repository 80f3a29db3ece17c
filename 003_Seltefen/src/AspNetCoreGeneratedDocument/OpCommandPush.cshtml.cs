/*
 * Renders the admin editor panel for one smartphone push-notification operator in a flowchart. The
 * AuthUser list supplies the recipient choices, and ViewBag.opData.operatorId names the operator
 * being edited. ExecuteAsync writes the HTML in order: a toolbar whose buttons save, duplicate or
 * delete the operator, then a recipient select with one option per user, then text inputs for
 * title, content, image URL and three selections. The embedded script reads and writes the
 * operator's data through the $flowchart plugin, so the same operator id is written into every
 * button and every script call. When the page is ready, getData(true) copies the stored fields
 * into the inputs, and saveData copies them back.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Seltefen.Base.Models.DB;
    #nullable restore
    /// <summary>
    /// The metadata attributes record the view path this class serves and SHA256 checksums of that
    /// view and of its imports file, which the Razor hosting layer reads.
    /// </summary>
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Logic/OpCommandPush.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"0e8f2c9477712e4db15d9bbf08b97d3c2d7dfa5016661ef1ef744bdb23de78fb", @"/Areas/Admin/Views/Logic/OpCommandPush.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"51b3810be6dd92bcb02d0d30672b4b0b598436c93094607bb7b81c2cb51a7ae4", @"/Areas/Admin/Views/_ViewImports.cshtml")]
    internal sealed class Areas_Admin_Views_Logic_OpCommandPush : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<global::System.Collections.Generic.List<Seltefen.Base.Models.DB.AuthUser>>
    {
        /// <summary>
        /// Holds the tag helper context currently being built; Begin replaces it and End restores
        /// the enclosing one, so it is only valid between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Carries an attribute value captured by EndWriteTagHelperAttribute until it is assigned
        /// to the tag helper.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created lazily on first use and then reused, so every Begin/End pair in this render
        /// shares one scope stack bound to this page's writing-scope methods.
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
        /// Reassigned for each option in the user loop, so it always refers to the helper of the
        /// option being rendered.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // With a null layout the output is only this fragment, with no surrounding page shell.
            Layout = null;
            WriteLiteral("\r\n\r\n<h4>\r\n    <button class=\"btn btn-primary\" onclick=\"saveData()\" title=\"Übernehmen\"><span class=\"fa fa-save\"></span></button>\r\n    &nbsp;&nbsp;&nbsp;&nbsp;\r\n    <button class=\"btn btn-default\"");
            // The last argument, 4, matches the four WriteAttributeValue calls that follow. For an
            // operator id "op5" the result is
            // onclick="duplicateOperator($flowchart.flowchart('getOperatorData', 'op5'))".
            BeginWriteAttribute("onclick", " onclick=\"", 244, "\"", 342, 4);
            WriteAttributeValue("", 254, "duplicateOperator($flowchart.flowchart(\'getOperatorData\',", 254, 57, true);
            WriteAttributeValue(" ", 311, "\'", 312, 2, true);
            // The operator id is passed as a non-literal value, so Razor HTML-encodes it before it
            // lands inside the attribute.
            WriteAttributeValue("", 313, ViewBag.opData.operatorId, 313, 26, false);
            WriteAttributeValue("", 339, "\'))", 339, 3, true);
            EndWriteAttribute();
            WriteLiteral(" title=\"Duplizieren\"><span class=\"fa fa-copy\"></span></button>\r\n    <button class=\"btn btn-danger\"");
            // Six parts assemble an onclick that deletes only after the confirm dialog is
            // accepted. With id "op5" it becomes if(confirm('Wirklich')) {
            // $flowchart.flowchart('deleteOperator', 'op5')};.
            BeginWriteAttribute("onclick", " onclick=\"", 441, "\"", 547, 6);
            WriteAttributeValue("", 451, "if(confirm(\'Wirklich\'))", 451, 23, true);
            WriteAttributeValue(" ", 474, "{", 475, 2, true);
            WriteAttributeValue(" ", 476, "$flowchart.flowchart(\'deleteOperator\',", 477, 39, true);
            WriteAttributeValue(" ", 515, "\'", 516, 2, true);
            WriteAttributeValue("", 517, ViewBag.opData.operatorId, 517, 26, false);
            WriteAttributeValue("", 543, "\')};", 543, 4, true);
            EndWriteAttribute();
            WriteLiteral(" title=\"Löschen\"><span class=\"fa fa-trash\"></span></button>\r\n    Smartphone Push-Benachrichtigung\r\n</h4>\r\n\r\n\r\n<div class=\"col-md-6\">\r\n    \r\n    <div class=\"input-group\"");
            // A zero value count makes Razor write just the prefix and suffix, which gives an
            // empty style attribute.
            BeginWriteAttribute("style", " style=\"", 716, "\"", 724, 0);
            EndWriteAttribute();
            WriteLiteral(">\r\n        <span class=\"input-group-addon\" id=\"basic-addon1\" style=\"min-width:180px\">Empfänger</span>\r\n        <select id=\"pushRecipient\" class=\"selectpicker\" data-width=\"auto\">\r\n");
#nullable restore
#line 35 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
             // One option is emitted per user in the model. An empty list gives a select with no
             // options, and saveData then stores whatever jQuery returns for the missing
             // selection.
             foreach (AuthUser usr in Model)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                ");
            // The lambda is the option's body and runs only when the content is requested, which
            // happens at the SetOutputContentAsync call below.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "0e8f2c9477712e4db15d9bbf08b97d3c2d7dfa5016661ef1ef744bdb23de78fb6316", async() => {
                Write(
#nullable restore
#line 37 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
                      usr.Username

#line default
#line hidden
#nullable disable
                );
                // A single space separates the username from the token timestamp in the visible
                // option text.
                WriteLiteral(" ");
                Write(
#nullable restore
#line 37 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
                                    usr.PushTokenLastUpdate

#line default
#line hidden
#nullable disable
                );
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            // Output written between BeginWriteTagHelperAttribute and EndWriteTagHelperAttribute
            // is captured into a string instead of the page. For example, AuthUserID 7 becomes the
            // value "7".
            BeginWriteTagHelperAttribute();
#nullable restore
#line 37 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
                           WriteLiteral(usr.AuthUserID);

#line default
#line hidden
#nullable disable
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = __tagHelperStringValueBuffer;
            // Registering the value as an attribute makes it appear as value="..." with double
            // quotes on the rendered option, and this is what saveData later reads as the
            // recipient.
            __tagHelperExecutionContext.AddTagHelperAttribute("value", __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If the helper left the content untouched, SetOutputContentAsync fills it by running
            // the body lambda, producing text such as "alice" followed by the token timestamp.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End pops this option's context so the next loop iteration starts from the enclosing
            // scope.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
#nullable restore
#line 38 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
            }

#line default
#line hidden
#nullable disable
            WriteLiteral("        </select>\r\n    </div>\r\n\r\n    <div class=\"input-group\"");
            BeginWriteAttribute("style", " style=\"", 1142, "\"", 1150, 0);
            EndWriteAttribute();
            WriteLiteral(">\r\n        <span class=\"input-group-addon\" id=\"basic-addon1\" style=\"min-width:180px\">Titel</span>\r\n        <input id=\"pushTitel\" name=\"pushTitel\" class=\"form-control\" type=\"text\" style=\"max-width:initial\" />\r\n    </div>\r\n    <div class=\"input-group\"");
            BeginWriteAttribute("style", " style=\"", 1400, "\"", 1408, 0);
            EndWriteAttribute();
            WriteLiteral(">\r\n        <span class=\"input-group-addon\" id=\"basic-addon2\" style=\"min-width:180px\">Inhalt</span>\r\n        <input id=\"pushContent\" name=\"pushContent\" class=\"form-control\" type=\"text\" style=\"max-width:initial\" />\r\n    </div>\r\n    <div class=\"input-group\"");
            BeginWriteAttribute("style", " style=\"", 1663, "\"", 1671, 0);
            EndWriteAttribute();
            // The hint names ###VALUE### as a placeholder; nothing in this page replaces it.
            WriteLiteral(">\r\n        <span class=\"input-group-addon\" id=\"basic-addon3\" style=\"min-width:180px\">Bild Url (optional)</span>\r\n        <input id=\"pushImageUrl\" name=\"pushImageUrl\" class=\"form-control\" type=\"text\" style=\"max-width:initial\" />\r\n    </div>\r\n    <div>\r\n        Platzhalter ###VALUE### für Eingangwert möglich\r\n    </div>\r\n</div>\r\n<div class=\"col-md-6\">\r\n    <div class=\"input-group\"");
            BeginWriteAttribute("style", " style=\"", 2053, "\"", 2061, 0);
            EndWriteAttribute();
            WriteLiteral(">\r\n        <span class=\"input-group-addon\" id=\"basic-addon4\" style=\"min-width:180px\">Auswahl 1 (optional)</span>\r\n        <input id=\"pushSelection1\" name=\"pushSelection1\" class=\"form-control\" type=\"text\" style=\"max-width:initial\" />\r\n    </div>\r\n    <div class=\"input-group\"");
            BeginWriteAttribute("style", " style=\"", 2336, "\"", 2344, 0);
            EndWriteAttribute();
            WriteLiteral(">\r\n        <span class=\"input-group-addon\" id=\"basic-addon5\" style=\"min-width:180px\">Auswahl 2 (optional)</span>\r\n        <input id=\"pushSelection2\" name=\"pushSelection2\" class=\"form-control\" type=\"text\" style=\"max-width:initial\" />\r\n    </div>\r\n    <div class=\"input-group\"");
            BeginWriteAttribute("style", " style=\"", 2619, "\"", 2627, 0);
            EndWriteAttribute();
            // saveData first fetches the stored operator object, then overwrites only the push
            // fields with the current input values. It writes the object back before unselecting
            // the operator, so the other properties of the object survive the save.
            WriteLiteral(">\r\n        <span class=\"input-group-addon\" id=\"basic-addon6\" style=\"min-width:180px\">Auswahl 3 (optional)</span>\r\n        <input id=\"pushSelection3\" name=\"pushSelection3\" class=\"form-control\" type=\"text\" style=\"max-width:initial\" />\r\n    </div>\r\n</div>\r\n\r\n\r\n<script>\r\n\r\n\r\n    function saveData() {\r\n        var curr = getData();\r\n        curr.customPushRecipient = $(\"#pushRecipient option:selected\").val();        \r\n        curr.customPushTitel = $(\"#pushTitel\").val();\r\n        curr.customPushContent = $(\"#pushContent\").val();\r\n        curr.customPushImageUrl = $(\"#pushImageUrl\").val();\r\n        curr.customPushSelection1 = $(\"#pushSelection1\").val();\r\n        curr.customPushSelection2 = $(\"#pushSelection2\").val();\r\n        curr.customPushSelection3 = $(\"#pushSelection3\").val();\r\n        //curr.customHostCmd = $(\"#hostCmd\").val();\r\n        //curr.properties.inputs.input_1.label = curr.customHostUser + \"");
            WriteLiteral("@\" + curr.customHostIP +\"\"; //link\r\n        $flowchart.flowchart(\'setOperatorData\', \'");
#nullable restore
#line 104 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
                                            // This id has to be the same one used in the buttons
                                            // and in getData, so that reading and writing hit the
                                            // same flowchart operator.
                                            Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
            WriteLiteral("\', curr);\r\n        $flowchart.flowchart(\'unselectOperator\');\r\n\r\n        console.log(\'");
#nullable restore
#line 106 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
                Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
            WriteLiteral("\');\r\n    }\r\n    function getData(fillforms)\r\n    {\r\n        var curr = $flowchart.flowchart(\'getOperatorData\', \'");
#nullable restore
#line 110 "/Areas/Admin/Views/Logic/OpCommandPush.cshtml"
                                                 // The id is inserted into a JavaScript string
                                                 // literal after HTML encoding by Write.
                                                 Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
            // When saveData calls getData() with no argument, fillforms is undefined and the
            // inputs are left alone. The document-ready handler passes true, so the panel opens
            // showing the saved values.
            WriteLiteral(@"');
        if (fillforms)
        {
            $(""#pushRecipient"").val(curr.customPushRecipient);
            $(""#pushTitel"").val(curr.customPushTitel);
            $(""#pushContent"").val(curr.customPushContent);
            $(""#pushImageUrl"").val(curr.customPushImageUrl);
            $(""#pushSelection1"").val(curr.customPushSelection1);
            $(""#pushSelection2"").val(curr.customPushSelection2);
            $(""#pushSelection3"").val(curr.customPushSelection3);
        }
        return curr;
    }
    $(function () {
        getData(true);
    });

</script>

<script>
    $('.selectpicker').selectpicker({
        style: 'btn-default'
    });
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These helper properties are set by Razor's page activator before ExecuteAsync runs; the
        /// private setters keep other code from replacing them.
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<global::System.Collections.Generic.List<Seltefen.Base.Models.DB.AuthUser>> Html { get; private set; }
        /// <summary>
        /// A single runner is created with the page and shared by every option tag helper run
        /// during this render.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
