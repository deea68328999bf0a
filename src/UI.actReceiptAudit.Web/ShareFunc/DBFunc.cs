using System.Collections.Generic;
using System.Data;

namespace ShareFunc
{
    public static class DBFunc
    {
        public static DataTable ModelToDT<T>(IEnumerable<T> list) => shareFunction01.DataToEntity.LinqQueryToDataTable(list);
    }
}
