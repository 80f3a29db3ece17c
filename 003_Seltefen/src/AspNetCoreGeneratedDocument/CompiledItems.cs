using Microsoft.AspNetCore.Razor.Hosting;

// Registers the precompiled views of this folder, so MVC finds them under their view paths.
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Logic_OpTriggerGeoFence), "mvc.1.0.view", "/Areas/Admin/Views/Logic/OpTriggerGeoFence.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Widgets__ProtocolLogSelector), "mvc.1.0.view", "/Areas/Admin/Views/Widgets/_ProtocolLogSelector.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Logic_OpCommand), "mvc.1.0.view", "/Areas/Admin/Views/Logic/OpCommand.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Logic_OpCommandGetLastValue), "mvc.1.0.view", "/Areas/Admin/Views/Logic/OpCommandGetLastValue.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Logic_OpCommandJsonRest), "mvc.1.0.view", "/Areas/Admin/Views/Logic/OpCommandJsonRest.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Logic_OpCommandPush), "mvc.1.0.view", "/Areas/Admin/Views/Logic/OpCommandPush.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Shared_Components_RaffWithEndPos_RaffWithEndPos), "mvc.1.0.view", "/Views/Shared/Components/RaffWithEndPos/RaffWithEndPos.cshtml")]
