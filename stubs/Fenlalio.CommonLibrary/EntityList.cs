// Stand-in for the maker's shared library (Fenlalio.CommonLibrary), which can't be had: the list that paged reads return.
using System.Collections.Generic;

namespace Fenlalio.CommonLibrary.Entities.Common
{
    public class EntityList<T> : List<T>
    {
        public bool HasMoreEntities { get; set; }
    }
}
