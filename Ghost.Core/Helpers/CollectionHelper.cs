using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ghost.Core.Attributes;
using OfficeOpenXml;

namespace Ghost.Core.Helpers
{
    /// <summary>
    /// Conversions between lists, DataTables and Excel files.
    /// </summary>
    public static class CollectionHelper
    {
        /// <summary>
        /// Builds one T per row. A column fills the writable property of the same name (case
        /// ignored), converted to the property type; other columns and DBNull values are skipped.
        /// </summary>
        public static List<T> ConvertDataTable<T>(DataTable dataTable) where T : new()
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToList();
            var list = new List<T>();

            foreach (DataRow row in dataTable.Rows)
            {
                var item = new T();
                foreach (DataColumn column in dataTable.Columns)
                {
                    var property = properties.FirstOrDefault(p => string.Equals(p.Name, column.ColumnName, StringComparison.OrdinalIgnoreCase));
                    var value = row[column];
                    if (property == null || value == DBNull.Value)
                        continue;

                    var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(item, type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                }
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Writes the properties marked with [ExcelColumn] into one worksheet, in the order of
        /// their column index: a header row with the property names, then one row per item.
        /// Returns the .xlsx file.
        /// </summary>
        public static byte[] ListToExcel<T>(List<T> list)
        {
            var columns = typeof(T).GetProperties()
                .Select(p => new { Property = p, Attribute = p.GetCustomAttribute<ExcelColumnAttribute>() })
                .Where(p => p.Attribute != null)
                .OrderBy(p => p.Attribute.ColumnIndex)
                .Select(p => p.Property)
                .ToList();

            using (var package = new ExcelPackage())
            {
                var sheet = package.Workbook.Worksheets.Add(typeof(T).Name);

                for (var c = 0; c < columns.Count; c++)
                {
                    sheet.Cells[1, c + 1].Value = columns[c].Name;
                    sheet.Cells[1, c + 1].Style.Font.Bold = true;
                }

                for (var r = 0; r < list.Count; r++)
                {
                    for (var c = 0; c < columns.Count; c++)
                    {
                        var value = columns[c].GetValue(list[r]);
                        var cell = sheet.Cells[r + 2, c + 1];
                        if (value is DateTime)
                            cell.Style.Numberformat.Format = "dd.MM.yyyy HH:mm";
                        cell.Value = value is Enum ? value.ToString() : value;
                    }
                }

                return package.GetAsByteArray();
            }
        }
    }
}
