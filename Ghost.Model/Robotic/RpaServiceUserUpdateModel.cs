/*
 * Adds an Id to the create model and keeps its Required MachineName rule.
 */
namespace Ghost.Model.Robotic
{
    public class RpaServiceUserUpdateModel: RpaServiceUserCreateModel
    {
        public int Id { get; set; }
    }
}
