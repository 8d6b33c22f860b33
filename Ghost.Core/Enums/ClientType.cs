/*
 * Distinguishes the two client kinds, Robot and Studio, by integer value.
 */
namespace Ghost.Core.Enums
{
    public enum ClientType
    {
        Robot = 0,
        Studio = 1
    }
}
