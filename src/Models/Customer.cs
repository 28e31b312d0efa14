/*
 * Customer record that the grid shows and edits.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.ComponentModel.DataAnnotations;

namespace NullableDate.Models
{
    public class Customer
    {
        /// <summary>
        /// Kept out of generated editors, since the repository assigns ids.
        /// </summary>
        [ScaffoldColumn(false)]
        public int Id { get; set; }

        public string Name { get; set; }

        [DataType(DataType.Date)]
        public DateTime? BirthDate { get; set; }
    }

}
