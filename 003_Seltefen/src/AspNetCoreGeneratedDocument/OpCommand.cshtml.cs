/*
 * Renders a bare HTML fragment for editing one operator of a client-side flowchart, where the
 * operator is picked by ViewBag.opData.operatorId. The fragment has a header with save, duplicate
 * and delete buttons, then a searchable select listing each CommandTemplate in the model, a
 * true/false select, a free-text value box and a checkbox for using the input value. Each command
 * option carries template fields as data- attributes, which the embedded script reads to decide
 * which value control to show. On page ready the script copies the operator's stored data from
 * $flowchart into the form. saveData writes the form back to the operator, renames the operator
 * after the chosen command and deselects it.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.Extensions.Localization;
    using Seltefen;
    using Seltefen.Base;
    using Seltefen.Web;
    using Seltefen.Web.Areas;
    using Seltefen.Base.Models;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Razor.TagHelpers;
#line 2 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
using System.Threading.Tasks;

#line default
#line hidden
#nullable restore
    /// <summary>
    /// Pairs this view and the area's _ViewImports with SHA256 hashes of their contents, so the
    /// hosting layer can match the class to its Razor sources.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"SHA256", @"80403e8ee7c8ba4276f8d8bfc10574181856326aa43948d51148798d3a3310af", @"/Areas/Admin/Views/Logic/OpCommand.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"SHA256", @"51b3810be6dd92bcb02d0d30672b4b0b598436c93094607bb7b81c2cb51a7ae4", @"/Areas/Admin/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Logic/OpCommand.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Logic_OpCommand : Microsoft.AspNetCore.Mvc.Razor.RazorPage<System.Collections.Generic.List<Seltefen.Base.Models.DB.CommandTemplate>>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Every Write and WriteLiteral call appends to the page output in call order, so moving a
        /// call moves its HTML.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
                // With no layout, the response is only this fragment and has no surrounding page.
                Layout = null;
                WriteLiteral(@"

<h4>
    <button class=""btn btn-primary"" onclick=""saveData()"" title=""Übernehmen""><span class=""fa fa-save""></span></button>
    &nbsp;&nbsp;&nbsp;&nbsp;
    <button class=""btn btn-default""");
                // The offsets and lengths locate each piece in the .cshtml. The final 4 is how
                // many WriteAttributeValue calls must follow before EndWriteAttribute. For
                // operator id op1 the result is
                // onclick="duplicateOperator($flowchart.flowchart('getOperatorData', 'op1'))".
                BeginWriteAttribute("onclick", " onclick=\"", 279, "\"", 377, 4);
                WriteAttributeValue("", 289, "duplicateOperator($flowchart.flowchart('getOperatorData',", 289, 57, true);
                // The " " prefix puts the space after the comma, ahead of the opening quote of the
                // id argument.
                WriteAttributeValue(" ", 346, "\'", 347, 2, true);
#line 10 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
// The false flag marks this as a non-literal value, so the dynamic operator id is HTML-encoded as
// it is written.
WriteAttributeValue("", 348, ViewBag.opData.operatorId, 348, 26, false);

#line default
#line hidden
#nullable restore
                WriteAttributeValue("", 374, "\'))", 374, 3, true);
                EndWriteAttribute();
                WriteLiteral(@" title=""Duplizieren""><span class=""fa fa-copy""></span></button>
    <button class=""btn btn-danger""");
                // Six parts build onclick="if(confirm('Wirklich')) {
                // $flowchart.flowchart('deleteOperator', 'op1')};". The operator is removed only
                // when the user accepts the browser's confirm dialog.
                BeginWriteAttribute("onclick", " onclick=\"", 476, "\"", 582, 6);
                WriteAttributeValue("", 486, "if(confirm(\'Wirklich\'))", 486, 23, true);
                WriteAttributeValue(" ", 509, "{", 510, 2, true);
                WriteAttributeValue(" ", 511, "$flowchart.flowchart(\'deleteOperator\',", 512, 39, true);
                WriteAttributeValue(" ", 550, "\'", 551, 2, true);
#line 11 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
WriteAttributeValue("", 552, ViewBag.opData.operatorId, 552, 26, false);

#line default
#line hidden
#nullable restore
                WriteAttributeValue("", 578, "\')};", 578, 4, true);
                EndWriteAttribute();
                WriteLiteral(@" title=""Löschen""><span class=""fa fa-trash""></span></button> 
    
    Kommando ausführen
</h4>


<select id=""pickerCmd"" class=""selectpicker"" data-live-search=""true"" onchange=""onChangePickerCmd()"">
");
#nullable restore
#line 19 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
     // One option per template, in list order. An empty list leaves the select with no options,
     // and a null Model throws here.
     foreach (var it in Model)
    {

#line default
#line hidden
#nullable restore
                WriteLiteral("        ");
                // Opens a tag helper scope for this option. The lambda writes the template Name as
                // the option's body, and it runs only when the content is requested below.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "80403e8ee7c8ba4276f8d8bfc10574181856326aa43948d51148798d3a3310af6751", async() => {
#nullable restore
                    Write(it.Name);
#line default
#line hidden
#nullable disable
                }
                );
                // The single helper field is overwritten on each pass, because each option's
                // helper is only needed until its output is written.
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
// This becomes the option value. saveData stores it as customPickerCmd, and getData sets it back
// into #pickerCmd to reselect the saved command.
WriteLiteral(it.CommandTemplateID);

#line default
#line hidden
#nullable disable
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = __tagHelperStringValueBuffer;
                __tagHelperExecutionContext.AddTagHelperAttribute("value", __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
Write(it.Type);

#line default
#line hidden
#nullable disable
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                // Write has already HTML-encoded the buffered text, so Html.Raw keeps it from
                // being encoded a second time.
                __tagHelperExecutionContext.AddHtmlAttribute("data-ntype", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
Write(it.Command);

#line default
#line hidden
#nullable disable
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __tagHelperExecutionContext.AddHtmlAttribute("data-ncmd", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
Write(it.NeededValueType);

#line default
#line hidden
#nullable disable
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                // onChangePickerCmd reads data-nvt. "TrueOrFalse" shows the true/false picker, and
                // any other value shows the text box. saveData also copies it into customNvt.
                __tagHelperExecutionContext.AddHtmlAttribute("data-nvt", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
Write(it.NeededValueTypeDefinition);

#line default
#line hidden
#nullable disable
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __tagHelperExecutionContext.AddHtmlAttribute("data-nvtd", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
// data-subtext is built from Description, then " [", DeviceID and "]". For example, "Lamp on" and
// 5 give "Lamp on [5]", which the selectpicker shows beside the option's name.
Write(it.Description);

#line default
#line hidden
#nullable disable
                WriteLiteral(" [");
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
Write(it.DeviceID);

#line default
#line hidden
#nullable disable
                WriteLiteral("]");
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __tagHelperExecutionContext.AddHtmlAttribute("data-subtext", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 23 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
// jQuery's .data() turns JSON-looking text into an object. When that object has an Options member,
// the script builds the pickerValO list from its keys and values.
Write(it.MetaOptions);

#line default
#line hidden
#nullable disable
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __tagHelperExecutionContext.AddHtmlAttribute("data-metaoptions", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                // Runs the option helper. If no helper set the content, the body lambda is run to
                // supply it before the element is written.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // Ending the scope restores the outer context, so the next option starts clean.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\r\n");
#nullable restore
#line 24 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
    }

#line default
#line hidden
#nullable disable
                // Closes the command list and opens pickerValA, whose two options are fixed and do
                // not depend on the model.
                WriteLiteral("</select>\r\n\r\n<select id=\"pickerValA\" name=\"pickerValA\" class=\"pickerValA selectpicker\">\r\n    ");
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "80403e8ee7c8ba4276f8d8bfc10574181856326aa43948d51148798d3a3310af12318", async() => {
                    WriteLiteral("Wahr");
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                // The shared static attribute gives value "true" with text "Wahr". saveData stores
                // the value, but it uses the visible text as the input label.
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\r\n    ");
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "80403e8ee7c8ba4276f8d8bfc10574181856326aa43948d51148798d3a3310af13504", async() => {
                    WriteLiteral("Falsch");
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                // Same as the first option, but with value "false" and text "Falsch".
                __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_1.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("    \r\n</select>\r\n");
                // In saveData the label of input_1 is chosen in priority order. When the checkbox
                // is ticked it is "Wert". When the command's nvt is TrueOrFalse it is the selected
                // true/false text. Otherwise it is whatever is typed in pickerValB.
                WriteLiteral(@"<input id=""pickerValB"" name=""pickerValB"" class=""pickerValB form-inline"" type=""text"" />

<br />
<label class=""checkbox-inline"">
    <input id=""pickerUseInputValue"" name=""pickerUseInputValue"" onchange=""onChangePickerCmd()"" class=""pickerUseInputValue"" type=""checkbox"" /> 
    Eingangswert verwenden
</label>

<script>


    function saveData() {

       
        var curr = getData();
        curr.customPickerCmd = $(""#pickerCmd"").val();        
        curr.customPickerValA = $("".pickerValA option:selected"").val();
        curr.customPickerValB = $("".pickerValB"").val();
        curr.customPickerUseInputValue = $("".pickerUseInputValue"").prop('checked');
        curr.customNtype = $(""#pickerCmd option:selected"").data(""ntype"");
        curr.customNcmd = $(""#pickerCmd option:selected"").data(""ncmd"");
        curr.customNvt = $(""#pickerCmd option:selected"").data(""nvt"");
        curr.customNvtd = $(""#pickerCmd option:selected"").data(""nvtd"");        

        if (curr.customPickerUseInputValue) {
            curr.properties.inputs.input_1.label = ""Wert"";
        }
        else if (curr.customNvt == ""TrueOrFalse"") {
            curr.properties.inputs.input_1.label = $("".pickerValA option:selected"").text(); //link
        } else { 
            curr.properties.inputs.input_1.label = curr.customPickerValB; //link
        }
        

        $flowchart.flowchart('setOperatorData', '");
#nullable restore
#line 79 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
                                            // The operator id goes inside a single-quoted
                                            // JavaScript string. It must match the id used by
                                            // getData, or the saved data lands on another
                                            // operator.
                                            Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
                // After storing the data, the operator is retitled with the selected command's
                // visible name, then deselected.
                WriteLiteral("\', curr);\r\n\r\n        $flowchart.flowchart(\'setOperatorTitle\', \'");
#nullable restore
#line 81 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
                                              Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
                // getData always returns the operator's stored data. Only when fillforms is truthy
                // does it push that data into the controls, and it then calls onChangePickerCmd so
                // the visible controls match the restored command.
                WriteLiteral("\', $(\"#pickerCmd option:selected\").text());\r\n\r\n        $flowchart.flowchart(\'unselectOperator\');\r\n\r\n\r\n    }\r\n    function getData(fillforms)\r\n    {\r\n        var curr = $flowchart.flowchart(\'getOperatorData\', \'");
#nullable restore
#line 88 "/Areas/Admin/Views/Logic/OpCommand.cshtml"
                                                     Write(ViewBag.opData.operatorId);

#line default
#line hidden
#nullable disable
                // The page-ready handler calls getData(true), so a freshly rendered fragment
                // always shows the operator's saved choices.
                WriteLiteral(@"');
        if (fillforms)
        {
            $(""#pickerCmd"").val(curr.customPickerCmd);
           
            $("".pickerValA"").val(curr.customPickerValA);
            $("".pickerValB"").val(curr.customPickerValB);
            $("".pickerUseInputValue"").prop('checked', curr.customPickerUseInputValue);

            console.log(""!"" + curr.customPickerCmd);
            console.log(curr.customNvt);

            onChangePickerCmd();
         
        }
        return curr;
    }
    function onChangePickerCmd()
    {
        var nv = $(""#pickerCmd option:selected"").data(""nvt"");
        console.log(nv);
        if ($("".pickerUseInputValue"").prop('checked'))
        { 
            $('.pickerValA').selectpicker('hide');
            $("".pickerValB"").hide();
            $(""#pickerValO"").remove();//metaoptions
        }
        else {
            $(""#pickerValO"").remove();//metaoptions
            if (nv == ""TrueOrFalse"") {
                $('.pickerValA').selectpicker('show');
                $("".pickerValB"").hide();
          
            } else {                
         ");
                // In the non-boolean branch, a meta-options select is inserted after the text box.
                // It starts with the text box's value, and each change is copied back into the
                // text box, so saveData keeps reading pickerValB. Every run first removes any
                // existing pickerValO, so repeated changes never stack duplicate selects.
                WriteLiteral(@"       $('.pickerValA').selectpicker('hide');
                $(""#pickerValB"").show();

                //get-metaoptions
                var nmoStr = $(""#pickerCmd option:selected"").data(""metaoptions"");
                if (nmoStr != null && nmoStr != undefined && nmoStr.Options != null) {
                    $(""#pickerValB"").after('&nbsp;<select id=""pickerValO"" name=""pickerValO"" class=""pickerValO form-inline""></select>');
                    jQuery.each(nmoStr.Options, function (key, val) {
                        $(""#pickerValO"").append($(""<option></option>"").attr(""value"", key).text(val));                        
                    });
                    $(""#pickerValO"").val($(""#pickerValB"").val());
                    $(""#pickerValO"").change(function () {
                        $(""#pickerValB"").val($(""#pickerValO"").val());
                    });
                }
                //^get-metaoptions
            }
        }


    }
    $(function () {
        getData(true);
    });

</script>
");
            // Comes after all the markup, so every .selectpicker element already exists when the
            // plugin is applied with the btn-default style.
            WriteLiteral("\r\n<script>\r\n$(\'.selectpicker\').selectpicker({\r\n  style: \'btn-default\'\r\n});\r\n</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Filled in by injection before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Supplies the Raw wrapper used for the option's data- attributes.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<System.Collections.Generic.List<Seltefen.Base.Models.DB.CommandTemplate>> Html { get; private set; }
        /// <summary>
        /// Holds the context of the tag helper being rendered. Begin and End reassign it, so it
        /// always refers to the innermost open scope.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// One runner serves every option helper on the page.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Holds the text captured between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute, and is read right after each capture.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use and then reused. It is wired to StartTagHelperWritingScope and
        /// EndTagHelperWritingScope so body content is written to its own buffer, not straight into
        /// the page.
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        /// <summary>
        /// The value is constant, so one static instance is shared across every render of the page.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "true", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "false", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
