namespace Ghost.Model.Robotic
{
    /// <summary>
    /// One calendar event; the lower-case names and the date strings are what the calendar view
    /// reads.
    /// </summary>
    public class JobCalendarModel
    {
        public string title { get; set; }
        public string start { get; set; }
        public string end { get; set; }
        public string color { get; set; }
    }
}
