namespace Ghost.Model.Cognitive
{
    /// <summary>
    /// One item of the object detection answer; no field of it is read in this code base.
    /// </summary>
    public class YoloItemListModel
    {
    }
}
