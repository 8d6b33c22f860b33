/*
 * Paints a 4-pixel dark strip and a 40-pixel primary bar across the top of the client area, with
 * the form's text on the bar, using the colour scheme read from GhostSkinManager on every paint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ghost.Forms.Skin
{
    /// <summary>
    /// Form whose title bar is painted with <see cref="GhostSkinManager"/>'s colour scheme.
    /// </summary>
    public class GhostSkinForm : Form
    {
        private const int StatusBarHeight = 4;
        private const int TitleBarHeight = 40;

        public GhostSkinForm()
        {
            // Double buffering and ResizeRedraw make a resize repaint the whole width of both bars
            // without flicker.
            DoubleBuffered = true;
            ResizeRedraw = true;
            // Docked controls start below the painted title bar.
            Padding = new Padding(0, StatusBarHeight + TitleBarHeight, 0, 0);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            // The title is drawn by OnPaint, so a new Text shows only after this repaint.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var scheme = GhostSkinManager.Instance.ColorScheme;
            using (var dark = new SolidBrush(scheme.DarkPrimaryColor))
            using (var primary = new SolidBrush(scheme.PrimaryColor))
            {
                e.Graphics.FillRectangle(dark, 0, 0, ClientSize.Width, StatusBarHeight);
                e.Graphics.FillRectangle(primary, 0, StatusBarHeight, ClientSize.Width, TitleBarHeight);
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(12, StatusBarHeight, ClientSize.Width - 12, TitleBarHeight),
                scheme.TextColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}
