namespace Ghost.Core.Enums
{
    /// <summary>
    /// Member names are the designer XML xsi:type names of the flow nodes (parsed with ToEnum).
    /// </summary>
    public enum NodeType
    {
        StartNode = 0,
        ActivityNode = 1,
        DecisionNode = 2,
        EndNode = 3
    }
}
