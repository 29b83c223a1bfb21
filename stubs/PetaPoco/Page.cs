// Stand-in for PetaPoco's Page<T> (library not served): the totals of a paged query.
namespace PetaPoco
{
    public class Page<T>
    {
        public long TotalItems { get; set; }

        public long TotalPages { get; set; }
    }
}
