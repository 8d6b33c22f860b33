using System.Drawing;

namespace Ghost.Forms.Skin
{
    /// <summary>
    /// Colours a <see cref="GhostSkinManager"/> paints the managed forms' title bars with.
    /// lightPrimary and accent are taken as the callers pass them; no skinned part paints them.
    /// </summary>
    public class ColorScheme
    {
        public Color PrimaryColor { get; }
        public Color DarkPrimaryColor { get; }
        public Color TextColor { get; }

        public ColorScheme(Primary primary, Primary darkPrimary, Primary lightPrimary, Accent accent, TextShade textShade)
        {
            PrimaryColor = ToColor((int)primary);
            DarkPrimaryColor = ToColor((int)darkPrimary);
            TextColor = ToColor((int)textShade);
        }

        /// <summary>
        /// Enum values are 0xRRGGBB; the colour is opaque.
        /// </summary>
        private static Color ToColor(int rgb)
        {
            return Color.FromArgb(255, Color.FromArgb(rgb));
        }
    }

    /// <summary>
    /// Primary colours (0xRRGGBB).
    /// </summary>
    public enum Primary
    {
        Indigo100 = 0xC5CAE9,
        Indigo500 = 0x3F51B5,
        Indigo700 = 0x303F9F,
        DarkIndigo500 = 0x283593,
        DarkIndigo700 = 0x1A237E
    }

    /// <summary>
    /// Accent colours (0xRRGGBB).
    /// </summary>
    public enum Accent
    {
        Pink200 = 0xF48FB1
    }

    /// <summary>
    /// Title bar text colours (0xRRGGBB).
    /// </summary>
    public enum TextShade
    {
        WHITE = 0xFFFFFF
    }
}

namespace Ghost.Forms.Skin.Controls
{
}
