namespace Ghost.Core.Enums
{
    /// <summary>
    /// default(ScenarioType) is Rpa.
    /// </summary>
    public enum ScenarioType
    {
        Rpa = 0
    }
}
