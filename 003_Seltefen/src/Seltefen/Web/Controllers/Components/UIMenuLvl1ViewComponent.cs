/*
 * Passes the given UIMenuLvl1Entry list unchanged to the component's default view, wrapped in a
 * completed task.
 */
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Seltefen.Web.Controllers.Components
{
    public class UIMenuLvl1ViewComponent : ViewComponent
    {
        /// <summary>
        /// Protected, so derived components can reach it; InvokeAsync itself does not read it.
        /// </summary>
        protected ISeltefenService service;

        public UIMenuLvl1ViewComponent(ISeltefenService service)
        {
            this.service = service;
        }

        public async Task<IViewComponentResult> InvokeAsync(List<UIMenuLvl1Entry> data)
        {
            return await Task.FromResult(View<List<UIMenuLvl1Entry>>(data));
        }
    }
}
