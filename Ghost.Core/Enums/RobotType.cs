namespace Ghost.Core.Enums
{
    /// <summary>
    /// default(RobotType) is Rpa, so an unset field reads as Rpa.
    /// </summary>
    public enum RobotType
    {
        Rpa = 0
    }
}
