/*
 * List-row view of a report, carrying its query, database type, page, required parameters and
 * active flag.
 */
using Ghost.Core.Enums;

namespace Ghost.Model.Common;

public class ReportListModel
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Query { get; set; }
    public DatabaseType DbType { get; set; }
    public PathType Path { get; set; }
    public string RequiredProperties { get; set; }
    public bool IsActive { get; set; }
}
