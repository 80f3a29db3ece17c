/*
 * Renders the "Chart" view with the given widget as its model, and also hands the widget's
 * DataContainer to the view through ViewBag.
 */
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Models.DB;
using System.Threading.Tasks;
using System;

namespace Seltefen.Web.Controllers.Components
{
	public class ChartViewComponent : ViewComponent
	{
		public ChartViewComponent(Base.Interfaces.ISeltefenService service)
		{
		}

		public async Task<IViewComponentResult> InvokeAsync(Widget widget)
		{
			ViewBag.DataContainer = widget.DataContainer;
			return await Task.FromResult(View("Chart", widget));
		}
	}
}
