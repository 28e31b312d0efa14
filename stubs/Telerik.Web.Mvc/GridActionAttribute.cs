// Stand-in for Telerik.Web.Mvc's GridActionAttribute, which cannot be had here:
// for an ajax request, a view result holding a GridModel is answered as JSON of that model.
using System.Web.Mvc;

namespace Telerik.Web.Mvc
{
    public class GridActionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            var view = filterContext.Result as ViewResultBase;
            if (view != null && view.ViewData.Model is GridModel && filterContext.HttpContext.Request.IsAjaxRequest())
                filterContext.Result = new JsonResult { Data = view.ViewData.Model };
        }
    }
}
