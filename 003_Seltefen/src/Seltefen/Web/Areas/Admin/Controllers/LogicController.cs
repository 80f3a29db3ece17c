/*
 * Admin-area MVC controller for logic entries: it lists, shows, enables or disables, saves and
 * deletes them through the injected service's LogicsService, and moves them in and out as JSON
 * files through LogicsImportExport. Save and Import take browser data and answer with HTML or
 * plain-text fragments, not full pages. OperatorDetail renders the editor panel for one graph
 * operator. It passes the panel a list from the core database, chosen by the operator's
 * customType.
 */
using Seltefen.Base.Controllers;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.DBContext;
using Seltefen.Core.Helper;
using Seltefen.Core.Service;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.FileProviders.Embedded;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc.ViewEngines;

namespace Seltefen.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public class LogicController : BaseAdminController
    {
        /// <summary>
        /// Used only by OperatorDetail to check that a view named after the operator type exists
        /// before rendering it.
        /// </summary>
        readonly ICompositeViewEngine _compositeViewEngine;
        readonly IAuthService _authService;
        public LogicController(ISeltefenService service,ICompositeViewEngine compositeViewEngine
            ,IAuthService authService) : base(service) 
        {
            _compositeViewEngine = compositeViewEngine;
            _authService = authService;
        }
        public IActionResult Index()
        {
            // Only the returned value is used here; the out value is discarded.
            var licCode = _authService.GetLicData(1, out _);
            // The premium flag is true exactly when GetLicData returns null.
            ViewBag.IsPremium = licCode == null;
            // Read from a static member of LogicsService, so the count is not taken from this
            // controller's service instance.
            ViewBag.ActiveLogicsCount = Seltefen.Core.Service.LogicsService.ActiveLogicsCount;
            return View(service.LogicsService.GetAll(false));
        }
        public IActionResult Detail(int id)
        {
            // An id of 0 opens an unsaved, disabled placeholder entry whose LogicID of 0 later
            // makes Save treat it as new.
            if(id == 0)
            {
                return View(new LogicEntry { LogicID=0,Enabled=false,LogicName="Bezeichnung" });
            }
            // If no entry has this id, List.Find returns null and the view gets a null model.
            return View(service.LogicsService.GetAll(false).Find(e => e.LogicID == id));
        }
        public IActionResult Export(int id)
        {
            // The tuple's Item1 is the JSON text sent as the file body, and Item2 becomes the
            // download name with ".json" appended.
            var export = LogicsImportExport.Export(service, id);
            var byteArray = Encoding.UTF8.GetBytes(export.Item1);
            var stream = new MemoryStream(byteArray);
            return File(stream, "application/json", export.Item2 + ".json");
        }
        [HttpPost]
        public async Task<IActionResult> Import()
        {
            try
            {
                // Only the first uploaded file is read. If the form has none, the indexer throws
                // and the catch below reports it as text.
                var file = HttpContext.Request.Form.Files[0];
                // The upload is written to a fresh temp file and read back as text before parsing;
                // the temp file is deleted once read.
                var filePath = Path.GetTempFileName();
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    await file.CopyToAsync(stream);
                }
                var data = System.IO.File.ReadAllText(filePath);
                System.IO.File.Delete(filePath);
                var importResult = LogicsImportExport.Import(service, data);

                // The import service's result string is passed back to the caller unchanged.
                return Content(importResult);
            }
            catch (Exception e)
            {
                return Content("Fehler beim Import: " + e.Message);
            }
		}
        public IActionResult DetailBoxLink(string linkId)
        {
            ViewBag.linkId = linkId;
            return View();
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Delete(int id)
        {
            service.LogicsService.DeleteLogic(id);
            return RedirectToAction("Index");
        }
        public IActionResult SwitchEnabled(int id)
        {
            var logic = service.LogicsService.GetAll(false).Find(e => e.LogicID == id);
            logic.Enabled = !logic.Enabled;
            service.LogicsService.SaveLogic(logic);
            return RedirectToAction("Index");
        }
        public IActionResult Save([FromBody] dynamic data)
        {
            try
            {
                // Any LogicID of zero or below counts as new. This decides the response shape
                // after saving.
                bool isNew = (int)data.LogicID <= 0;

                // The body must carry LogicID, LogicEnabled, LogicName and graph. A missing member
                // or unparsable flag throws and ends in the error span.
                var tmpEntry = new LogicEntry()
                {
                    LogicID = (int)(data.LogicID),
                    Enabled = bool.Parse(data.LogicEnabled.ToString()),
                    LogicName = data.LogicName.ToString(),
                    Data = data.graph.ToString()
                };
                service.LogicsService.SaveLogic(tmpEntry);
                if (isNew)
                {
                    // New entries answer with a script that sends the browser to Detail, using
                    // tmpEntry.LogicID as read after SaveLogic.
                    return Content("<script>window.location.replace(\"" + Url.Action("Detail", new { id = tmpEntry.LogicID }) + "\");</script>");
                }
                else
                {
                    return Content("<span class='alert alert-success'>Daten wurden gespeichert!</span>");
                }
            }
            catch (Exception e)
            {
                return Content("<span class='alert alert-danger'>Fehler: " + e.Message + "</span>");
            }
        }

        // ##### GUI Stuff
        public IActionResult OperatorDetail([FromBody] dynamic opData)
            {
            ViewBag.opData = opData;

            // With isMainPage false, the view is looked up as a partial by the customType name.
            // Unknown types fall through to OperatorUnknown.
            if (_compositeViewEngine.FindView(ControllerContext, (string)opData.customType, false).Success) // is the view available?
            {

                if(opData.customType == "OpTriggerCommand" ||
                    opData.customType == "OpFilterCommand" ||
                    opData.customType == "OpCommand" ||
                    opData.customType == "OpCommandGetLastValue")
                {
                    // Each command operator type allows a fixed set of LogicModes values. A
                    // template is offered only if its LogicModes equals one of them.
                    List<int> logicModesAllowed = new List<int>();
    
                    if(opData.customType == "OpTriggerCommand")
                    {
                        logicModesAllowed.AddRange(new List<int>() { 1, 4, 5, 7 });
                    }
                    else if(opData.customType == "OpFilterCommand")
                    {
                        logicModesAllowed.AddRange(new List<int>() { 2, 4, 6, 7 });
                    }
                    else if(opData.customType == "OpCommand")
                    {
                        logicModesAllowed.AddRange(new List<int>() { 3, 5, 6, 7 });
                    }
                    else if(opData.customType == "OpCommandGetLastValue")
                    {
                        // This type accepts every listed mode value from 1 to 7.
                        logicModesAllowed.AddRange(new List<int>() { 1, 2, 3, 4, 5, 6, 7 });
                    }

                    var templatesAllowed = new List<CommandTemplate>();

					// The context is disposed here, so the templates are materialised with ToList
					// before the view renders.
					using (IDBCoreContext coreDB = service.GetCoreDatabase())
					{
						templatesAllowed = coreDB.CommandTemplates.Where(x => logicModesAllowed.Contains(x.LogicModes)).ToList();
					}							
					return View((string)opData.customType, templatesAllowed);
                }
                else if(opData.customType == "OpCommandPush")
                {
                    if(opData.customType == "OpCommandPush")
                    {                    
						// Push and geofence operators both receive every AuthUsers row as their
						// model.
						var userList = new List<AuthUser>();

						using (IDBCoreContext coreDB = service.GetCoreDatabase())
						{ userList = coreDB.AuthUsers.ToList(); }

						return View((string)opData.customType, userList);
					}					
                }
                else if(opData.customType == "OpTriggerGeoFence")
                {
                    if(opData.customType == "OpTriggerGeoFence")
                    {
                        var userList = new List<AuthUser>();

						using (IDBCoreContext coreDB = service.GetCoreDatabase())
						{ userList = coreDB.AuthUsers.ToList(); }

						return View((string)opData.customType, userList);
					}					
                }

				// Any other operator type with an existing view is rendered without a model.
				return View((string)opData.customType);
            }
            return View("OperatorUnknown");
        }
    }
}
