/*
 * Serves the signed-in user's front-end pages. Index reads the app and edit-mode flags, building
 * the page from the front-end generator for the caller's role. The session keeps these flags, so
 * one request's choice holds for later requests. Index also counts the page load and, in edit
 * mode, loads every widget with its use count. RenderWidget returns the markup for a single
 * widget.
 */
using Seltefen.Base.Controllers;
using Seltefen.Base.Models;
using Seltefen.Base.Models.DB;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Seltefen.Web.Controllers.WebUI
{
	[Authorize]
	public class FrontendController : BaseController
	{
		private ISession _session => _httpContextAccessor.HttpContext.Session;
		private readonly IHttpContextAccessor _httpContextAccessor;
		private readonly Base.Interfaces.IDiagnoseAndUsageService _diagnoseAndUsageService;

		public FrontendController(Base.Interfaces.ISeltefenService service,
			IHttpContextAccessor httpContextAccessor,
			Base.Interfaces.IDiagnoseAndUsageService diagnoseAndUsageService) : base(service)
		{
			_httpContextAccessor = httpContextAccessor;
			_diagnoseAndUsageService = diagnoseAndUsageService;
		}

		public IActionResult Index(int? id = null, string editmode = null, string isapp = null)
		{
			// isapp is only stored when it is supplied. Any value other than "1" is stored as "0",
			// so ?isapp=yes becomes "0".
			if (isapp != null)
			{
				_session.SetString("IsApp", isapp == "1" ? "1" : "0");
			}
			ViewBag.IsApp = _session.GetString("IsApp") ?? "0";
			if (ViewBag.IsApp == "1")
			{
				_diagnoseAndUsageService.DUData.PageLoadsHomeApp++;
			}
			else
			{
				_diagnoseAndUsageService.DUData.PageLoadsHomeWeb++;
			}

			// editmode is stored exactly as given and stays until replaced. Only a stored "1"
			// turns edit mode on below.
			if (editmode != null)
			{
				_session.SetString("editmode", editmode);
			}

			string editmode2 = _session.GetString("editmode");

			var cm = service.FeGenerator.GetPage(id, RoleID, false, editmode2 == "1");
			ViewBag.Lvl1Id = id;

			// Without an id, the first left-menu entry is selected, or null if the menu is empty.
			if (id == null)
			{
				ViewBag.Lvl1Id = cm.leftMenu.FirstOrDefault()?.UIMenuLvl1EntryID;
			}

			ViewBag.LeftMenu = cm.leftMenu;
			ViewBag.PageTitle = cm.PageTitle;

			if (editmode2 == "1")
			{
				// Each widget already placed in a menu entry that is not null gets an empty
				// EditModeInfo.
				var w = cm.leftMenu.SelectMany(x => x.Entries).SelectMany(x => x.Widgets);
				foreach (var z in w)
				{
					if (z.Widget != null)
					{
						z.Widget.EditModeInfo = new WidgetEditModeInformation();
					}
				}

				ViewBag.EditMode = editmode2;

				var onlyWidgets = new List<Widget>();
				var widgetCounts = new Dictionary<int, int>();
				using (var context = service.GetCoreDatabase())
				{
					// Widgets are ordered by the Value of their config whose
					// WidgetTemplateConfigID is 1.
					onlyWidgets = context.Widgets
						.Include(x => x.Configs)
						.OrderBy(o => o.Configs.FirstOrDefault(x => x.WidgetTemplateConfigID == 1).Value)
						.ToList();

					// Counts the Widget2UIMenus rows per widget ID, skipping rows without a
					// widget. For example, a widget linked from three menu entries maps to 3.
					widgetCounts = context.Widget2UIMenus.Where(w => w.Widget != null).GroupBy(g => g.Widget.WidgetID).Select(x => new { WidgetID = x.Key, Count = x.Count() }).ToDictionary(x => x.WidgetID, x => x.Count);
				}

				foreach (var widget in onlyWidgets)
				{
					widget.WidgetTemplate = service.WidgetTemplates.FirstOrDefault(x => x.WidgetTemplateID == widget.WidgetTemplateID);
					// A widget with no menu link gets UsedTimes 0.
					widget.EditModeInfo = new WidgetEditModeInformation { UsedTimes = widgetCounts.ContainsKey(widget.WidgetID) ? widgetCounts[widget.WidgetID] : 0 };
				}

				ViewBag.DragableWidgets = onlyWidgets;
			}
			// Role 1 gets an extra Administration entry linking to the admin area. It is appended
			// after the edit-mode pass, so that pass never walks it.
			if (RoleID == 1)
			{
				cm.leftMenu.Add(new UIMenuLvl1Entry
				{
					MenuName = "Administration",
					Order = 9999,
					Icon = "icon icon-admin-on",
					OverwrittenURL = Url.Action("Index", "Home", new { area = "admin" })
				});
			}
			return View(cm.viewModel);
		}

		/// <summary>
		/// args pass straight to the generator, and only its TWidget is rendered.
		/// </summary>
		public IActionResult RenderWidget(int id, string[] args)
		{
			return View(service.FeGenerator.GetWidget(id, RoleID, false, args).TWidget);
		}
	}
}
