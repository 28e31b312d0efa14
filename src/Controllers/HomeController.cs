/*
 * Serves a page plus the Ajax actions of a grid that lists, edits, adds and removes customers kept
 * in SessionRepository's per-session list. Each grid action makes its change, then returns the
 * whole current list in a GridModel, so the grid redraws from fresh data after every call.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NullableDate.Models;
using Telerik.Web.Mvc;

namespace NullableDate.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {            
            return View();
        }

        [GridAction]
        public ActionResult _Select()
        {            
            return View(new GridModel(SessionRepository.All()));
        }

        [AcceptVerbs(HttpVerbs.Post), GridAction]
        public ActionResult _Update(Customer cust)
        {     
            var customer = SessionRepository.One(p => p.Id == cust.Id);
            // An unknown id is ignored, as in _Delete, and the grid still gets the list.
            if (customer == null) return View(new GridModel(SessionRepository.All()));

            // Binds posted values straight onto the stored object, so edits reach the session list
            // even before Update runs.
            TryUpdateModel(customer);

            // TryUpdateModel keeps the old value of a date that was not posted, so an empty date
            // on the bound parameter is copied across as null.
            if (!cust.BirthDate.HasValue)
                customer.BirthDate = null;

            SessionRepository.Update(customer);
            
            return View(new GridModel(SessionRepository.All()));
        }

        [AcceptVerbs(HttpVerbs.Post), GridAction]
        public ActionResult _Insert()
        {
            var customer = new Customer();

            TryUpdateModel(customer);
          
            SessionRepository.Insert(customer);
            
            return View(new GridModel(SessionRepository.All()));
        }

        [AcceptVerbs(HttpVerbs.Post), GridAction]
        public ActionResult _Delete(int id)
        {     
            var customer = SessionRepository.One(p => p.Id == id);
            if (customer != null) SessionRepository.Delete(customer);

            return View(new GridModel(SessionRepository.All()));
        }
    }
}
