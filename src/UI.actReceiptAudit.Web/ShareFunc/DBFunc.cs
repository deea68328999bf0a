/*
 * Builds a DataTable from any object list by reflection, with one column per public property. A
 * nullable property type is unwrapped to its base type, and a null value is stored as
 * DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ShareFunc
{
    public static class DBFunc
    {
        /// <summary>將物件清單轉為 DataTable，每個公開屬性一欄</summary>
        public static DataTable ModelToDT<T>(IEnumerable<T> list)
        {
            var props = typeof(T).GetProperties();
            var dt = new DataTable(typeof(T).Name);
            foreach (var p in props)
                dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (var item in list)
                dt.Rows.Add(props.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            return dt;
        }
    }
}
