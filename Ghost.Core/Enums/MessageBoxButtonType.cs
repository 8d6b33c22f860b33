/*
 * Button sets a message box can show, numbered from zero.
 */
namespace Ghost.Core.Enums
{
    public enum MessageBoxButtonType
    {
        OK = 0,
        OKCancel = 1,
        YesNo = 2
    }
}
