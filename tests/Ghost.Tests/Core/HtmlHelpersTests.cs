/*
 * Checks the HTML helpers against small inline markup. One test covers conversion to plain text,
 * and the others cover two ways of turning an HTML table into a DataTable. Each test passes a
 * literal string and compares the result exactly, so the expected values fix whitespace, line
 * breaks, entity decoding and which row supplies the column names.
 */
using System.Data;
using System.Linq;
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    public class HtmlHelpersTests
    {
        [Fact]
        public void ConvertToPlainText_DropsScriptAndComments_BreaksOnParagraphs()
        {
            // The comment and the script body disappear, and &amp; is decoded to &.
            string text = HtmlHelpers.ConvertToPlainText("<div>Merhaba<!-- not --><script>var a;</script><p>dünya &amp; robot</p>son<br/>satır</div>");

            // Only the opening p and the br start a new line, each with CRLF. Nothing breaks after
            // the closing p, so "son" runs straight on from "robot".
            Assert.Equal("Merhaba\r\ndünya & robotson\r\nsatır", text);
        }

        [Fact]
        public void TableToDataTable_UsesThAsColumns()
        {
            // With true, the row of th cells becomes the column names and is not counted among the
            // data rows. The cell text " Ali " comes back trimmed as "Ali".
            var dt = HtmlHelpers.TableToDataTable("<table><tr><th>Ad</th><th>Yaş</th></tr><tr><td> Ali </td><td>30</td></tr><tr><td>Ayşe</td><td>25</td></tr></table>", true);

            Assert.Equal(new[] { "Ad", "Yaş" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Ali", dt.Rows[0]["Ad"]);
            Assert.Equal("25", dt.Rows[1]["Yaş"]);
        }

        [Fact]
        public void TableToDataTable_WithoutTh_TakesTheadCells()
        {
            // There are no th cells and no flag here, so the td cells inside thead name the
            // columns and only the tbody row is data.
            var dt = HtmlHelpers.TableToDataTable("<table><thead><tr><td>Kod</td></tr></thead><tbody><tr><td>A1</td></tr></tbody></table>");

            Assert.Equal("Kod", dt.Columns[0].ColumnName);
            Assert.Single(dt.Rows);
            Assert.Equal("A1", dt.Rows[0][0]);
        }

        [Fact]
        public void ConvertHTMLTablesToDataTable_UpperCaseTh_OrTheadWithTd()
        {
            // Upper-case tag names must be recognised just like lower-case ones.
            var upper = HtmlHelpers.ConvertHTMLTablesToDataTable("<TABLE><TR><TH>Ad</TH></TR><TR><TD>Ali</TD></TR></TABLE>");
            var thead = HtmlHelpers.ConvertHTMLTablesToDataTable("<table><thead><tr><td>Kod</td></tr></thead><tbody><tr><td>A1</td></tr></tbody></table>");

            Assert.Equal("Ad", upper.Columns[0].ColumnName);
            Assert.Equal("Ali", Assert.Single(upper.Rows.Cast<DataRow>())["Ad"]);
            // Unlike TableToDataTable, this method keeps the thead's td row as data. The first
            // column holds both "Kod" and "A1", in that order.
            Assert.Equal(new object[] { "Kod", "A1" }, thead.Rows.Cast<DataRow>().Select(r => r[0]));
        }
    }
}
