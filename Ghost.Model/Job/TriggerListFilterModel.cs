/*
 * Filter models for the trigger list, each holding a date range and the matching triggers. The
 * triggers are either a plain sequence or wrapped in a PageableModel.
 */
using Ghost.Model.Common;

namespace Ghost.Model.Job;

public class TriggerListFilterModel
{
    public TriggerListFilterModel()
    {
        // Starts as an empty list, so views can enumerate it before any query fills it.
        Triggers = new List<TriggerListModel>();
    }

    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public IEnumerable<TriggerListModel> Triggers { get; set; }
}

public class TriggerListWithPaginationFilterModel
{
    public TriggerListWithPaginationFilterModel()
    {
        // The target-typed new() creates an empty PageableModel<TriggerListModel>.
        Triggers = new();
    }

    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public PageableModel<TriggerListModel> Triggers { get; set; }
}
