/*
 * Tests the extension that names a Color by the closest standard colour, splitting names into
 * words such as "Blanched Almond".
 */
using System.Drawing;
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    public class ColorHelperTests
    {
        [Fact]
        public void GetColorName_GivesNearestName_FirstOnTie()
        {
            // Grey 250 is not a named colour, so the nearest one, Snow, is expected.
            Assert.Equal("Snow", Color.FromArgb(250, 250, 250).GetColorName());
            // Aqua and Cyan share the RGB value 0,255,255, and the tie must give Aqua.
            Assert.Equal("Aqua", Color.FromArgb(0, 255, 255).GetColorName());
        }

        [Fact]
        public void GetColorName_NamesStandardColours()
        {
            Assert.Equal("Ivory", Color.Ivory.GetColorName());
            Assert.Equal("Blanched Almond", Color.BlanchedAlmond.GetColorName());
            Assert.Equal("Peach Puff", Color.PeachPuff.GetColorName());
            Assert.Equal("Floral White", Color.FloralWhite.GetColorName());
            Assert.Equal("Papaya Whip", Color.PapayaWhip.GetColorName());
        }
    }
}
