/*
 * Passes the given string array unchanged to the component's default view; the injected service is
 * ignored.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.API;

namespace Seltefen.Web.Controllers.Components
{
    public class TestViewComponent : ViewComponent
    {
        public TestViewComponent(ISeltefenService service)
        {

        }
        // this is only for testing purposes
        public async Task<IViewComponentResult> InvokeAsync(string[] data)
        {
            // The delay gives the async method something to await before returning.
            await Task.Delay(1);
            return View<string[]>(data);
        }
    }
}
