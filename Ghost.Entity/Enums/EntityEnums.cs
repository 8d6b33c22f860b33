namespace Ghost.Entity.Enums
{
    /// <summary>
    /// IRobotService imports Ghost.Entity.Enums, and a namespace reaches other assemblies only through
    /// a public type in it. The enums the entities use live in Ghost.Core.Enums.
    /// </summary>
    public static class EntityEnums
    {
    }
}
