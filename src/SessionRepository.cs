/*
 * Keeps a customer list in the user's session under the key "Customer" and offers lookup, insert,
 * update and delete over it. Every method goes through All, so whichever call comes first creates
 * the list and seeds it with two entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NullableDate.Models;

namespace NullableDate
{
    public static class SessionRepository
    {
        public static IList<Customer> All()
        {
            // get from session
            var customers = (IList<Customer>)HttpContext.Current.Session["Customer"];

            if (customers == null)
            {
                // create and get from session            
                customers = (IList<Customer>)(HttpContext.Current.Session["Customer"] = new List<Customer>());

                customers.Add(new Customer { Id = 1, Name = "One", BirthDate = new DateTime(1972, 08, 22)});
                customers.Add(new Customer { Id = 2, Name = "Two", BirthDate = new DateTime(1950, 05, 15)});
            }
           
            return customers;
        }

        public static Customer One(Func<Customer, bool> predicate)
        {
            return All().Where(predicate).FirstOrDefault();
        }

        public static void Insert(Customer customer)
        {
            var last = All().OrderByDescending(p => p.Id).FirstOrDefault();
            // A new id is the highest id plus one, or 1 on an empty list. With ids 1 and 2 the new
            // customer gets 3 and is placed first.
            customer.Id = (last != null ? last.Id : 0) + 1;
            All().Insert(0, customer);
        }

        public static void Update(Customer customer)
        {
            var target = One(p => p.Id == customer.Id);
            if (target != null)
            {
                target.BirthDate = customer.BirthDate;
                target.Name = customer.Name;
            }
        }

        public static void Delete(Customer customer)
        {
            var target = One(p => p.Id == customer.Id);
            if (target != null)
                All().Remove(target);
        }
    }
}
