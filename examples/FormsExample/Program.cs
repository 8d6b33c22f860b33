using System;
using System.Windows.Forms;
using Ghost.Forms.Extension;
using Ghost.Forms.Extension.Customization;

namespace FormsExample
{
    /// <summary>
    /// Shows a light StyleForm naming the font family loaded from the first argument, turns it dark after 2 s,
    /// closes after 4 s. (Mono's libgdiplus cannot measure private fonts, so the form keeps its own font.)
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            GhostSkinHelper.InitializeStyle("LIGHT");
            var fontPath = args.Length > 0 ? args[0] : "/usr/share/fonts/truetype/dejavu/DejaVuSerif.ttf";
            var family = StyleHelper.UseCustomFont(fontPath)[0];
            var form = new StyleForm { Text = "Ghost" };
            form.Controls.Add(new Label { Text = "Light, then dark. Font loaded: " + family.Name, AutoSize = true, Dock = DockStyle.Top });
            var timer = new Timer { Interval = 2000 };
            timer.Tick += (s, e) =>
            {
                if (ObjectFactory.GhostSkinTheme == "DARK") form.Close();
                else GhostSkinHelper.ChangeToDark();
            };
            timer.Start();
            Application.Run(form);
        }
    }
}
