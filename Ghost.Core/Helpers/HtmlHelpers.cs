/*
 * Converts between HTML and plain text or DataTable form, using HtmlAgilityPack and regular
 * expressions. ConvertToPlainText walks the parsed node tree recursively through ConvertTo and
 * ConvertContentTo, writing only visible text plus line breaks for p and br. TableToDataTable
 * reads tables through XPath over the parsed document. ConvertHTMLTablesToDataTable reads raw
 * markup with regexes and handles only the first table. DatatableToHtml goes the other way and
 * writes a DataTable as an HTML table wrapped in a CDATA section.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Ghost.Core.Helpers
{
    public static class HtmlHelpers
    {
        #region HtmlToPlainText
        /// <summary>
        /// Starts at the document node, so the text of the whole tree is written in document order
        /// into one StringWriter.
        /// </summary>
        public static string ConvertToPlainText(string html)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);

            StringWriter sw = new StringWriter();
            ConvertTo(document.DocumentNode, sw);
            sw.Flush();
            return sw.ToString();
        }

        /// <summary>
        /// Splits on space and newline only, and empty tokens count too, so "a  b" with two spaces
        /// returns 3; tabs do not split.
        /// </summary>
        public static int CountWords(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return 0;
            }

            return plainText.Split(new char[] { ' ', '\n' }).Length;
        }

        /// <summary>
        /// A longer text keeps length - 4 characters plus the four-character " ...", so the result
        /// is exactly length long. For example, length 10 on a 15-character text keeps 6
        /// characters. Null, empty or short text comes back unchanged.
        /// </summary>
        public static string Cut(string text, int length)
        {
            if (!string.IsNullOrEmpty(text) && text.Length > length)
            {
                text = text.Substring(0, length - 4) + " ...";
            }

            return text;
        }
        #endregion
        #region HtmlTableToDataTable
        /// <summary>
        /// Headers come from th cells in any row. If there are none, td cells under thead rows
        /// become headers and only tbody rows are read as data. Columns are named by header text,
        /// so duplicate header texts make Columns.Add throw.
        /// </summary>
        public static DataTable TableToDataTable(string html, bool trimCellValues = false)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);

            var headers = doc.DocumentNode.SelectNodes("//tr/th");
            // Any tr with at least one td counts as a data row, which leaves out rows made only of
            // th.
            var rows = doc.DocumentNode.SelectNodes("//tr[td]");

            if (headers == null)
            {
                headers = doc.DocumentNode.SelectNodes("//thead/tr/td");
                rows = doc.DocumentNode.SelectNodes("//tbody/tr[td]");
            }

            var dt = new DataTable();
            foreach (var header in headers)
            {
                dt.Columns.Add(header.InnerText);
            }

            foreach (var row in rows)
            {
                // Each row's td texts become the row's item array, in order.
                dt.Rows.Add(row.SelectNodes("td").Select(td => trimCellValues ? td.InnerText.Trim() : td.InnerText).ToArray());
            }

            return dt;
        }
        #endregion
        #region HelperMethods
        private static void ConvertContentTo(HtmlNode node, TextWriter outText)
        {
            foreach (HtmlNode subnode in node.ChildNodes)
            {
                ConvertTo(subnode, outText);
            }
        }

        /// <summary>
        /// Comments are dropped, the document node only recurses, text nodes are written decoded,
        /// and elements write a line break for p or br before their children. Other node types
        /// write nothing.
        /// </summary>
        private static void ConvertTo(HtmlNode node, TextWriter outText)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Comment:
                    // don't output comments
                    break;

                case HtmlNodeType.Document:
                    ConvertContentTo(node, outText);
                    break;

                case HtmlNodeType.Text:
                    // script and style must not be output
                    string parentName = node.ParentNode.Name;
                    if ((parentName == "script") || (parentName == "style"))
                        break;

                    // get text
                    string html = ((HtmlTextNode)node).Text;

                    // is it in fact a special closing node output as text?
                    if (HtmlNode.IsOverlappedClosingElement(html))
                        break;

                    // check the text is meaningful and not a bunch of whitespaces
                    if (html.Trim().Length > 0)
                    {
                        // DeEntitize turns entities such as &amp; back into characters. The text
                        // itself is written untrimmed.
                        outText.Write(HtmlEntity.DeEntitize(html));
                    }
                    break;

                case HtmlNodeType.Element:
                    switch (node.Name)
                    {
                        case "p":
                            // treat paragraphs as crlf
                            outText.Write("\r\n");
                            break;
                        // br gets the same line break as p; for p it is written before the
                        // paragraph's content.
                        case "br":
                            outText.Write("\r\n");
                            break;
                    }

                    if (node.HasChildNodes)
                    {
                        ConvertContentTo(node, outText);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads only the first table; a string with no table makes the [0] index throw. Inner tags
        /// are removed with a lazy &lt;.*?&gt; pattern, and &amp;nbsp; is removed as well, before
        /// stripping when untrimmed and after stripping when trimming.
        /// </summary>
        public static DataTable ConvertHTMLTablesToDataTable(string html, bool trimCellValues = false)
        {
            // Declarations    
            DataTable dt = null;
            DataRow dr = null;

            // The lazy (.*?) groups with Singleline let a match span lines but stop at the nearest
            // closing tag.
            string TableExpression = "<table[^>]*>(.*?)</table>";
            string HeaderExpression = "<th[^>]*>(.*?)</th>";
            string RowExpression = "<tr[^>]*>(.*?)</tr>";
            string ColumnExpression = "<td[^>]*>(.*?)</td>";

            bool HeadersExist = false;
            int iCurrentColumn = 0;
            int iCurrentRow = 0;

            // Get a match for the first table in the HTML 
            Match mTable = Regex.Matches(html, TableExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase)[0];

            // Reset the current row counter and the header flag    
            iCurrentRow = 0;
            HeadersExist = false;

            // Add a DataTable    
            dt = new DataTable();

            // Check if we have any THs, then we need to process them to add them as columns    
            if (Regex.IsMatch(mTable.Value, HeaderExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                HeadersExist = true;

                // Get a match for all the header cells in the table    
                foreach (Match mHeader in Regex.Matches(mTable.Value, HeaderExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase))
                {
                    // Header text has inner tags stripped, so <th><b>Name</b></th> gives a column
                    // named Name.
                    dt.Columns.Add(Regex.Replace(mHeader.Groups[1].ToString(), "<.*?>", string.Empty));
                }
            }
            else // no headers available, setup default columns    
            {
                // The column count is the number of td cells in the first tr; e.g. 3 cells give
                // Column 1, Column 2 and Column 3.
                for (int iColumns = 1; iColumns <= Regex.Matches(Regex.Matches(Regex.Matches(mTable.Value, TableExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase)[0].ToString(), RowExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase)[0].ToString(), ColumnExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase).Count; iColumns++)
                {
                    dt.Columns.Add("Column " + iColumns.ToString());
                }
            }

            // Get a match for all the rows in the table   
            foreach (Match mRow in Regex.Matches(mTable.Value, RowExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                // Skip the first row if there are headers    
                if (!(iCurrentRow == 0 & HeadersExist == true))
                {
                    // Create a new row    
                    dr = dt.NewRow();

                    // Reset the current column counter    
                    iCurrentColumn = 0;

                    // Get a match for all the columns in the row    
                    foreach (Match mColumn in Regex.Matches(mRow.Value, ColumnExpression, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnoreCase))
                    {
                        // Add the value to the DataRow        
                        dr[iCurrentColumn] = (trimCellValues ?
                                                    Regex.Replace(mColumn.Groups[1].ToString(), "<.*?>", string.Empty).Replace("&nbsp;", "").Trim() :
                                                    Regex.Replace(mColumn.Groups[1].ToString().Replace("&nbsp;", ""), "<.*?>", string.Empty));

                        // Increase the current column    
                        iCurrentColumn += 1;
                    }

                    // Add the DataRow to the DataTable    

                    dt.Rows.Add(dr);
                }
                // Increase the current row counter    
                iCurrentRow += 1;
            }
            // Rows keep their source order, and when th cells exist the first tr is left out as
            // the header row.
            return dt;
        }
        #endregion

        #region DatatableToHtml
        /// <summary>
        /// props must hold border, cellpadding, cellspacing, font-family and font-size, or the
        /// indexer throws KeyNotFoundException. Column names form the first row as ordinary td
        /// cells, not th.
        /// </summary>
        public static string DatatableToHtml(DataTable dt, Dictionary<string, string> props)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<![CDATA[");
            sb.Append("<html >");
            sb.Append("<head>");
            sb.Append("</head>");
            sb.Append("<body>");
            sb.Append("<table border='" + props["border"] + "' cellpadding='" + props["cellpadding"] + "' cellspacing='" + props["cellspacing"] + "' style='font-family:" + props["font-family"] + "; font-size:" + props["font-size"] + "'>");
            sb.Append("<tr >");
            foreach (DataColumn column in dt.Columns)
            {
                sb.Append("<td >");
                sb.Append(column.ColumnName);
                sb.Append("</td>");
            }
            sb.Append("</tr>");
            foreach (DataRow row in dt.Rows)
            {
                sb.Append("<tr >");
                foreach (DataColumn column in dt.Columns)
                {
                    sb.Append("<td >");
                    // DBNull values become empty strings through ToString.
                    sb.Append(row[column.ColumnName].ToString());
                    sb.Append("</td>");
                }
                sb.Append("</tr>");
            }

            sb.Append("</table>");
            sb.Append("</body>");
            sb.Append("</html>");
            sb.Append("]]>");
            return sb.ToString();
        }
        #endregion
    }
}
