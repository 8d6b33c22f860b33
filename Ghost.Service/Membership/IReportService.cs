/*
 * Declares the report service. It reads report filters, creates a report as a DataTable, and
 * inserts, lists, reads, updates and deletes report definitions. It also reads financial report
 * data either as a model or as rows by report type.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Enums;
using Ghost.Core.Types;
using Ghost.Model.Common;
using System.Collections.Generic;
using System.Data;

namespace Ghost.Service.Membership
{
    public interface IReportService
    {
        Result<ReportIndexModel> GetReportFilters();

        /// <summary>
        /// Takes the ReportIndexModel that GetReportFilters returns and gives back a DataTable. It
        /// carries AuditLog.
        /// </summary>
        [AuditLog]
        Result<DataTable> CreateReport(ReportIndexModel model);
        [AuditLog]
        Result Insert(ReportCreateModel model);

        Result<List<ReportListModel>> GetReports(int pageNumber);

        Result<ReportUpdateModel> Get(int id);

        [AuditLog]
        Result Update(ReportUpdateModel model);

        [AuditLog]
        Result Delete(int id);

        /// <summary>
        /// Takes and returns the same FinancialReportModel type; the types are written with the
        /// Model.Common.Report prefix.
        /// </summary>
        Result<Model.Common.Report.FinancialReportModel> GetFinancialReportData(Model.Common.Report.FinancialReportModel model);

        /// <summary>
        /// Runs the one portal report named by model.ReportType and returns its rows.
        /// </summary>
        Result<DataTable> GetFinancialReportDataByReportType(Model.Common.Report.FinancialReportModel model);

    }
}
