/*
 * Maps message content kinds to fixed, non-consecutive integer codes.
 */
namespace Ghost.Core.Enums
{
    public enum BipMessageContentType
    {
        Text = 0,
        Image=2,
        Sound=3,
        Video=4,
        Location=7,
        Document=14
    }
}
