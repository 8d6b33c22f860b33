/*
 * Declares two asynchronous calls, Create for a user action and ControlRunTresholdCounter, each
 * returning a Task of Result.
 */
using Ghost.Core.Types;
using Ghost.Model.Membership;
using System.Threading.Tasks;

namespace Ghost.Service.Api.Membership
{
    public interface IUserActionClient
    {
        Task<Result> Create(UserActionCreateModel model);
        Task<Result> ControlRunTresholdCounter();

    }
}
