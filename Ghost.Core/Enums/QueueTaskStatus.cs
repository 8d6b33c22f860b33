namespace Ghost.Core.Enums
{
    /// <summary>
    /// default(QueueTaskStatus) is NotStarted.
    /// </summary>
    public enum QueueTaskStatus
    {
        NotStarted = 0,
        InProgress = 1,
        Deleted = 2
    }
}
