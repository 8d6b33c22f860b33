// Stand-in for ZeroFormatter's IndexAttribute (package ZeroFormatter, not served here); a marker only.
namespace ZeroFormatter
{
    /// <summary>
    /// Gives a member its fixed position in the ZeroFormatter layout.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public class IndexAttribute : System.Attribute
    {
        public IndexAttribute(int index)
        {
        }
    }
}
