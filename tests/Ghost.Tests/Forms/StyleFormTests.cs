/*
 * Checks that StyleForm follows the shared skin. It reads the back and fore colours and a pixel of
 * the drawn title bar, first under the light skin and then after switching to dark.
 */
using System.Drawing;
using Ghost.Forms.Extension;
using Ghost.Forms.Extension.Customization;
using Xunit;

namespace Ghost.Tests.Forms
{
    /// <summary>
    /// StyleForm under Xvfb (.ci/run exports DISPLAY). GhostSkinManager is one shared instance; the tests of
    /// one class run one after another.
    /// </summary>
    public class StyleFormTests
    {
        /// <summary>
        /// The mask drops the alpha byte, so only the RGB value is compared.
        /// </summary>
        private static int Rgb(Color color) => color.ToArgb() & 0xFFFFFF;

        private static int TitleBarRgb(StyleForm form)
        {
            using (var bitmap = new Bitmap(form.Width, form.Height))
            {
                form.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                // Pixel (10, 20) lies in the title bar. The form is drawn to a bitmap to read it.
                return Rgb(bitmap.GetPixel(10, 20));
            }
        }

        [Fact]
        public void StyleForm_TakesLightColours_ThenDarkOnesAfterChangeToDark()
        {
            // The skin manager is shared, so the test sets the light skin first instead of relying
            // on whatever state came before.
            GhostSkinHelper.ChangeToLight();
            using (var form = new StyleForm())
            {
                Assert.Equal((0xFAFAFA, 0x212121, 0x3F51B5), (Rgb(form.BackColor), Rgb(form.ForeColor), TitleBarRgb(form)));

                // The form stays open. Its colours must change with the skin without being created
                // again.
                GhostSkinHelper.ChangeToDark();

                Assert.Equal((0x303030, 0xFFFFFF, 0x283593), (Rgb(form.BackColor), Rgb(form.ForeColor), TitleBarRgb(form)));
            }
        }
    }
}
