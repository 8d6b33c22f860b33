namespace Ghost.Core.Enums
{
    /// <summary>
    /// Member names are the designer XML xsi:type names of the ports (parsed with ToEnum). MethodService uses the *Port names, ScenarioService the short ones.
    /// </summary>
    public enum PortType
    {
        NextPort = 0,
        TruePort = 1,
        FalsePort = 2,
        ErrorPort = 3,
        Next = 4,
        True = 5,
        False = 6,
        Error = 7
    }
}
