/*
 * List row pairing an id with a machine name.
 */
namespace Ghost.Model.Robotic
{
    public class RpaServiceUserListModel
    {
        public int Id { get; set; }

        public string MachineName { get; set; }
    }
}
