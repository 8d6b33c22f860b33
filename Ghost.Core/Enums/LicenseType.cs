/*
 * License kinds numbered zero to six, with None as the last value.
 */
namespace Ghost.Core.Enums
{
    public enum LicenseType
    {
        Standard = 0,
        Trial = 1,
        RDA = 2,
        Personal = 3,
        Floating = 4,
        Subscription = 5,
        None = 6
    }
}
