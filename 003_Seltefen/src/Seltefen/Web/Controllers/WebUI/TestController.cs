/*
 * Holds test actions: Index renders its default view, and Ex throws an exception on every call.
 * kill awaits StopAsync on the host held in Program.wh, then returns "X".
 */
using Seltefen.Base.Controllers;
using Seltefen.Base.Models.DB;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Dynamic;
using System.Threading.Tasks;

namespace Seltefen.Web.Controllers.WebUI
{
	public class TestController : BaseController
	{
		public TestController(Base.Interfaces.ISeltefenService service) : base(service) { }

		public IActionResult Index()
		{
			return View();
		}

		public IActionResult Ex()
		{
			throw new Exception("Exeptiontest ");
		}

		public async Task<IActionResult> kill()
		{
			await Program.wh.StopAsync();
			return Content("X");
		}
	}
}
