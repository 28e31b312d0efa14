/*
 * Plain holder for an id, a name and an optional birth date.
 */
using System;
using System.Web;

namespace NullableDate.Models
{
    public class MyForm
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime? BirthDate { get; set; }
    }
}
