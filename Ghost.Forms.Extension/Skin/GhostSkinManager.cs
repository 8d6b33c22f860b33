using System.Collections.Generic;
using System.Drawing;

namespace Ghost.Forms.Skin
{
    /// <summary>
    /// Keeps the skinned forms and repaints them all when the theme or the colour scheme changes.
    /// </summary>
    public class GhostSkinManager
    {
        public enum Themes
        {
            Dark,
            Light
        }

        public static GhostSkinManager Instance { get; } = new GhostSkinManager();

        private readonly List<GhostSkinForm> _forms = new List<GhostSkinForm>();
        private Themes _theme = Themes.Light;
        private ColorScheme _colorScheme = new ColorScheme(Primary.Indigo500, Primary.Indigo700, Primary.Indigo100, Accent.Pink200, TextShade.WHITE);

        private GhostSkinManager()
        {
        }

        public Themes Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                UpdateForms();
            }
        }

        public ColorScheme ColorScheme
        {
            get { return _colorScheme; }
            set
            {
                _colorScheme = value;
                UpdateForms();
            }
        }

        /// <summary>
        /// Form background of the current theme.
        /// </summary>
        public Color BackgroundColor
        {
            get { return _theme == Themes.Dark ? Color.FromArgb(48, 48, 48) : Color.FromArgb(250, 250, 250); }
        }

        /// <summary>
        /// Form text colour of the current theme.
        /// </summary>
        public Color TextColor
        {
            get { return _theme == Themes.Dark ? Color.FromArgb(255, 255, 255) : Color.FromArgb(33, 33, 33); }
        }

        /// <summary>
        /// Paints the form with the current theme and repaints it on every later change, until it is disposed.
        /// </summary>
        public void AddFormToManage(GhostSkinForm form)
        {
            _forms.Add(form);
            form.Disposed += (s, e) => _forms.Remove(form);
            UpdateForm(form);
        }

        private void UpdateForms()
        {
            foreach (var form in _forms)
                UpdateForm(form);
        }

        private void UpdateForm(GhostSkinForm form)
        {
            form.BackColor = BackgroundColor;
            form.ForeColor = TextColor;
            // The title bar is drawn in OnPaint from the colour scheme.
            form.Invalidate();
        }
    }
}
