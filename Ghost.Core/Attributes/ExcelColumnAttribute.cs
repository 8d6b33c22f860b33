using System;
using System.Linq;

namespace Ghost.Core.Attributes
{
    /// <summary>
    /// Used for importing/exporting excel columns by column index
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ExcelColumnAttribute : System.Attribute
    {
        /// <summary>
        /// Column index of property/field
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Creates the attribute with the given column index
        /// </summary>
        /// <param name="column"></param>
        public ExcelColumnAttribute(int column)
        {
            // Stored as given. Zero and negative values are accepted.
            this.ColumnIndex = column;
        }
    }
}
