/*
 * Declares the single call that creates a robot action from a RobotActionCreateModel.
 */
using Ghost.Core.Types;
using Ghost.Model.Robotic.Robot;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface IRobotActionClient
    {
        Result Create(RobotActionCreateModel model);
    }
}
