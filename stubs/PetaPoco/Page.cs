// Stand-in for PetaPoco's Page<T> (library not served): one page of a query and its totals.
namespace PetaPoco
{
    using System.Collections.Generic;

    public class Page<T>
    {
        public long TotalItems { get; set; }

        public long TotalPages { get; set; }

        public List<T> Items { get; set; }
    }
}
