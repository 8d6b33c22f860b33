/*
 * Holds the financial savings report: totals and counts, per-process savings lists, four chart
 * payloads, and the date, tag and report-type filters. The constructor creates every list and
 * chart object up front so callers can fill them without null checks. However, each chart's own
 * labels and datasets lists still start null. Every chart series builds on DatasetCore, which
 * holds a label and decimal points. Hour series add one background colour, and money series add a
 * list of colours.
 */
namespace Ghost.Model.Common.Report
{
    public class FinancialReportModel
    {
        public FinancialReportModel()
        {
            // The tag list and both per-process lists start empty rather than null, so callers can
            // Add to them directly.
            SelectedTags = new List<int>();
            HoursSavedPerProcess = new List<PerProcessModel>();
            MoneySavedPerProcess = new List<PerProcessModel>();
            // These four chart objects are created empty, and their labels and datasets stay null
            // until they are assigned.
            ReportHoursSavedGraphics = new ReportHoursSavedGraphicModel();
            ReportMoneySavedGraphics = new ReportMoneySavedGraphicModel();
            TagReportHoursSavedGraphics = new ReportTagHoursSavedGraphicModel();
            TagReportMoneySavedGraphics = new ReportTagMoneySavedGraphicModel();
            TotalMoneySave = 0;
            TotalTimeSaved = 0;
            GoalOfYear = 0;
            Producitivity = 0;
            RobotCount = 0;
            SuccessProcessCount = 0;
            TagCount = 0;
            ScenerioCount = 0;
        }

        /// <summary>
        /// The counts are typed as decimal, like the money and time totals.
        /// </summary>
        public decimal TotalMoneySave { get; set; }
        public decimal TotalTimeSaved { get; set; }
        public decimal GoalOfYear { get; set; }
        public decimal Producitivity { get; set; }
        public decimal RobotCount { get; set; }
        public decimal SuccessProcessCount { get; set; }
        public decimal TagCount { get; set; }
        public decimal ScenerioCount { get; set; }

        /// <summary>
        /// The constructor does not set the Effort values, so they keep the decimal default of 0.
        /// </summary>
        public decimal EffortDayGain { get; set; }
        public decimal EffortHumanGain { get; set; }
        public decimal EffortHumanGainNew { get; set; }
        public decimal EffortHumanGainPresent { get; set; }

        public List<PerProcessModel> HoursSavedPerProcess { get; set; }
        public List<PerProcessModel> MoneySavedPerProcess { get; set; }

        public ReportHoursSavedGraphicModel ReportHoursSavedGraphics { get; set; }
        public ReportMoneySavedGraphicModel ReportMoneySavedGraphics { get; set; }
        public ReportTagHoursSavedGraphicModel TagReportHoursSavedGraphics { get; set; }
        public ReportTagMoneySavedGraphicModel TagReportMoneySavedGraphics { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<int> SelectedTags { get; set; }
        public string ReportType { get; set; }
    }

    /// <summary>
    /// One row per scenario, holding its name, the amount saved and the process date as a string.
    /// </summary>
    public class PerProcessModel
    {
        public string ScenerioName { get; set; }
        public decimal TotalSaved { get; set; }
        public string ProcessDate { get; set; }
    }

    /// <summary>
    /// Has the same shape as PerProcessModel but is keyed by tag name instead of scenario name.
    /// </summary>
    public class TagPerProcessModel
    {
        public string TagName { get; set; }
        public decimal TotalSaved { get; set; }
        public string ProcessDate { get; set; }
    }

    /// <summary>
    /// Base chart series holding a label and a list of decimal points. The lowercase property names
    /// are used as they stand.
    /// </summary>
    public class DatasetCore
    {
        public string label { get; set; }
        public List<decimal> data { get; set; }
    }

    /// <summary>
    /// Adds one background colour string for the whole series.
    /// </summary>
    public class DatasetHour : DatasetCore
    {
        public string backgroundColor { get; set; }
    }

    /// <summary>
    /// Adds a list of background colour strings instead of a single colour.
    /// </summary>
    public class DatasetMoney : DatasetCore
    {
        public List<string> backgroundColor { get; set; }
    }

    public class ReportMoneySavedGraphicModel
    {
        public List<string> labels { get; set; }
        public List<DatasetMoney> datasets { get; set; }
    }

    /// <summary>
    /// The hours chart has the same shape as the tag-hours chart, and the money chart matches the
    /// tag-money chart.
    /// </summary>
    public class ReportHoursSavedGraphicModel
    {
        public List<string> labels { get; set; }
        public List<DatasetHour> datasets { get; set; }
    }

    public class ReportTagHoursSavedGraphicModel
    {
        public List<string> labels { get; set; }
        public List<DatasetHour> datasets { get; set; }
    }

    public class ReportTagMoneySavedGraphicModel
    {
        public List<string> labels { get; set; }
        public List<DatasetMoney> datasets { get; set; }
    }
}
