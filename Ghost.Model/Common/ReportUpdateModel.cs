/*
 * Keeps every report create field and rule, and adds the id of the report being edited.
 */
namespace Ghost.Model.Common
{
    public class ReportUpdateModel : ReportCreateModel
    {
        public int Id { get; set; }
    }
}
