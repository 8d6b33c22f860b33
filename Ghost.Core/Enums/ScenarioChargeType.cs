namespace Ghost.Core.Enums
{
    /// <summary>
    /// default(ScenarioChargeType) is Free.
    /// </summary>
    public enum ScenarioChargeType
    {
        Free = 0
    }
}
