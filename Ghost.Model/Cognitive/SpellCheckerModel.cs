/*
 * Carries one word together with its spell-check result, held as a string.
 */
namespace Ghost.Model.Cognitive
{
    public class SpellCheckerModel
    {
        public string Word { get; set; }
        public string Result { get; set; }
    }
}
