namespace Ghost.Model.Resource
{
    /// <summary>
    /// A user logged on to the machine and the id of that user's Windows session.
    /// </summary>
    public class UserProfile
    {
        public string User { get; set; }
        public int SessionID { get; set; }
    }
}
