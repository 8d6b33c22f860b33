/*
 * Declares one call that takes a DashboardModel and returns a DashboardModel inside a Result.
 */
using Ghost.Core.Types;
using Ghost.Model.Common;

namespace Ghost.Service.Membership
{
    public interface IDashboardService
    {
        Result<DashboardModel> GetDashboardMetrics(DashboardModel model);
    }
}
