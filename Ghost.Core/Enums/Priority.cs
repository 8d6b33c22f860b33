namespace Ghost.Core.Enums
{
    /// <summary>
    /// Items are sorted by Priority descending, so the order of the members matters.
    /// </summary>
    public enum Priority
    {
        None = 0,
        Low = 1,
        Normal = 2,
        High = 3
    }
}
