/*
 * Keeps the tag create fields and adds the tag id, with RobotIds held as a single string.
 */
namespace Ghost.Model.Common.Tag
{
    public class TagUpdateModel : TagCreateModel
    {
        public int Id { get; set; }
        public string RobotIds { get; set; }
    }
}
