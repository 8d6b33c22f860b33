/*
 * Keeps shared settings in static properties and gives forms a base that registers each new
 * instance with the skin manager.
 */
using Ghost.Core.Security;
using Ghost.Forms.Skin;
using Ghost.Forms.Skin.Controls;
using System.Drawing.Text;

namespace Ghost.Forms.Extension
{
    public static class ObjectFactory
    {
        public static CustomIdentity CustomIdentity { get; set; }
        /// <summary>
        /// Starts as null and holds "DARK" or "LIGHT" once a change method has run.
        /// </summary>
        public static string GhostSkinTheme { get; set; }
    }

    public class StyleForm : GhostSkinForm
    {
        public StyleForm()
        {
            GhostSkinManager.Instance.AddFormToManage(this);
            Customization.GhostSkinHelper.InitializeStyle(ObjectFactory.GhostSkinTheme);
        }
    }
}
