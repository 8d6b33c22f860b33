/*
 * A recorded user action as listed; it has the fields of UserActionCreateModel except MethodId,
 * and carries no length checks.
 */
namespace Ghost.Model.Membership
{
    public class UserActionListModel
    {
        public int UserId { get; set; }

        public int ScenarioId { get; set; }

        public string IpAddress { get; set; }

        public string Domain { get; set; }

        public string NtUser { get; set; }

        public string Machine { get; set; }

        public string ActivityTitle { get; set; }

        public string ActivityDescription { get; set; }

        public string GhwName { get; set; }

        public string MacAddress { get; set; }

        public string ActivityType { get; set; }

    }
}
