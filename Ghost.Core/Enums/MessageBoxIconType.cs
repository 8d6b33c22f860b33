/*
 * Icon kinds a message box can show, numbered from zero.
 */
namespace Ghost.Core.Enums
{
    public enum MessageBoxIconType
    {
        Info = 0,
        Question = 1,
        Error = 2,
        Warning = 3
    }
}
