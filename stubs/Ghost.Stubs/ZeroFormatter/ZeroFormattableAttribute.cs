// Stand-in for ZeroFormatter's ZeroFormattableAttribute (package ZeroFormatter, not served here); a marker only.
namespace ZeroFormatter
{
    /// <summary>
    /// Marks a class whose members are serialized by their Index numbers.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct)]
    public class ZeroFormattableAttribute : System.Attribute
    {
    }
}
