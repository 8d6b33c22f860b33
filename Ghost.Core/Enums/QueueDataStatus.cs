namespace Ghost.Core.Enums
{
    /// <summary>
    /// Robots send these names as strings (Enum.Parse), so the names are a wire format. Of Delete and Deleted, Error and Fail, the code itself sets and tests Deleted and Fail.
    /// </summary>
    public enum QueueDataStatus
    {
        New = 0,
        Temp = 1,
        Inprocess = 2,
        Traded = 3,
        Success = 4,
        PartialSuccess = 5,
        Error = 6,
        Fail = 7,
        Delete = 8,
        Deleted = 9
    }
}
