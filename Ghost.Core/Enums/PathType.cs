namespace Ghost.Core.Enums
{
    /// <summary>
    /// Where a report is shown. default(PathType) is Api.
    /// </summary>
    public enum PathType
    {
        Api = 0,
        ApiWithNoUpdate = 1,
        Portal = 2,
        PortalWithNoUpdate = 3
    }
}
