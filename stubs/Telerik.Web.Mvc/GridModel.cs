// Stand-in for Telerik.Web.Mvc's GridModel, which cannot be had here: the rows that a grid action answers with.
using System.Collections;

namespace Telerik.Web.Mvc
{
    public class GridModel
    {
        public GridModel(IEnumerable data)
        {
            Data = data;
        }

        public IEnumerable Data { get; private set; }
    }
}
