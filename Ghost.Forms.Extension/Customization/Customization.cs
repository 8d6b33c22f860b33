/*
 * Switches the shared skin manager between a dark and a light theme, each time setting its theme,
 * a matching indigo colour scheme and the theme name recorded in ObjectFactory. InitializeStyle
 * reads that recorded name to skip a repeat switch. StyleHelper loads one font file into a private
 * collection and returns its families.
 */
using System.Drawing;
using System.Drawing.Text;

namespace Ghost.Forms.Extension.Customization
{
    public static class GhostSkinHelper
    {
        public static void ChangeToDark()
        {
            var instance = Skin.GhostSkinManager.Instance;
            instance.Theme = Skin.GhostSkinManager.Themes.Dark;
            instance.ColorScheme = new Skin.ColorScheme(Skin.Primary.DarkIndigo500, Skin.Primary.DarkIndigo700, Skin.Primary.Indigo100, Skin.Accent.Pink200, Skin.TextShade.WHITE);
            ObjectFactory.GhostSkinTheme = "DARK";
        }

        public static void ChangeToLight()
        {
            var instance = Skin.GhostSkinManager.Instance;
            instance.Theme = Skin.GhostSkinManager.Themes.Light;
            instance.ColorScheme = new Skin.ColorScheme(Skin.Primary.Indigo500, Skin.Primary.Indigo700, Skin.Primary.Indigo100, Skin.Accent.Pink200, Skin.TextShade.WHITE);
            ObjectFactory.GhostSkinTheme = "LIGHT";
        }

        public static void InitializeStyle(string theme)
        {
            // Asking for the theme already recorded does nothing, so an applied colour scheme is
            // not rebuilt.
            if (ObjectFactory.GhostSkinTheme == theme) return;
            // Any value other than exactly "DARK", null included, selects the light theme.
            if (theme == "DARK") ChangeToDark();
            else ChangeToLight();
        }
    }

    public static class StyleHelper
    {
        public static FontFamily[] UseCustomFont(string customFontPath)
        {
            var privateFontCollection = new PrivateFontCollection();
            privateFontCollection.AddFontFile(customFontPath);
            return privateFontCollection.Families;
        }
    }
}
