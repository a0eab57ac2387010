/*
 * Shows a row of flag buttons that put a language name at the front of a text box or combo box
 * owned by the host. The host assigns the public comboBox and/or textBox fields, and each flag
 * click calls SetLanguage. SetLanguage rewrites each assigned field through AddLanguage, so an
 * earlier language word is replaced rather than stacked. Which flags appear, and in what order,
 * depends on the first two letters of the configured UI language.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using NntpApp.controls;
using NntpApp.util;



namespace NntpApp.nntp.zalrador
{
	public class LanguageSelectControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Name is the word written into the text and the word IsLanguage recognises; Code is kept
        /// alongside it.
        /// </summary>
        private class Language
        {
            public string Code;
            public string Name;
            public Language(string code, string name)
            {
                Code = code;
                Name = name;
            }
        }

        private static Language LanguageDE = new Language("de", "german");
        private static Language LanguageEN = new Language("en", "english");
        private static Language LanguageFR = new Language("fr", "french");
        private static Language LanguageES = new Language("es", "spanish");
        /// <summary>
        /// IsLanguage checks against all four names, so a name is stripped from the text even when
        /// its flag is not shown for the current UI language.
        /// </summary>
        private static Language[] Languages = new Language[] { LanguageDE, LanguageEN, LanguageFR, LanguageES };

		public ComboBox comboBox;
		public TextBox textBox;
        private XToolbar toolbar;
		private System.ComponentModel.Container components = null;


		public LanguageSelectControl()
		{
			InitializeComponent();
            InitToolbar();

            WinUtil.InitColors(this);
		}

        private void InitToolbar()
        {
            // note: first item is first tried language

            string lang = Settings.Language.ToLower().Substring(0, 2);
            if (lang == "de")
            {
                AddDE();
                AddEN();
            }
            else if (lang == "en")
            {
                AddEN();
                AddFR();
                AddES();
                AddDE();
            }
            else if (lang == "fr")
            {
                AddFR();
                AddEN();
            }
            else if (lang == "es")
            {
                AddES();
                AddEN();
            }
            else
            {
                // unsupported language, should never happen ...
                Visible = false;
            }

            // Runs after InitializeComponent, so this spacing replaces the designer's value of 10.
            toolbar.ItemSpacing = 5;
        }
        private void AddEN()
        {
            toolbar.AddItem(null, Images.FlagEN, new EventHandler(delegate(object sender, EventArgs e)
            {
                SetLanguage(LanguageEN);
            }));
        }
        private void AddDE()
        {
            toolbar.AddItem(null, Images.FlagDE, new EventHandler(delegate(object sender, EventArgs e)
            {
                SetLanguage(LanguageDE);
            }));
        }
        private void AddFR()
        {
            toolbar.AddItem(null, Images.FlagFR, new EventHandler(delegate(object sender, EventArgs e)
            {
                SetLanguage(LanguageFR);
            }));
        }
        private void AddES()
        {
            toolbar.AddItem(null, Images.FlagES, new EventHandler(delegate(object sender, EventArgs e)
            {
                SetLanguage(LanguageES);
            }));
        }

        private void SetLanguage(Language language)
        {
            if (language == null)
            {
                return;
            }

            // Both fields may be set; each is updated on its own and a null one is skipped. The
            // caret is left at the end of the new text so typing continues after it.
            if (comboBox != null)
            {
                comboBox.Text = AddLanguage(language, comboBox.Text);
                comboBox.Focus();
                comboBox.Select(0, 0);
                comboBox.Select(comboBox.Text.Length, 0);
            }
            if (textBox != null)
            {
                textBox.Text = AddLanguage(language, textBox.Text);
                textBox.Focus();
                textBox.Select(0, 0);
                textBox.Select(textBox.Text.Length, 0);
            }
        }

        private string AddLanguage(Language language, string text)
        {
            // Words equal to a known language name (ignoring case) and empty words from repeated
            // spaces are dropped, then the chosen name is put in front. Example: "English  cats"
            // with French splits into English, an empty word and cats, keeps only cats and returns
            // "french cats"; an empty text with German gives "german " with a trailing space.
            string[] words = text.Split(' ');
            StringBuilder clean = new StringBuilder();
            for (int i = 0; i < words.Length; i++)
            {
                string cur = words[i];
                if (!IsLanguage(cur) && !StringUtil.IsEmpty(cur))
                {
                    if (clean.Length > 0)
                    {
                        clean.Append(" ");
                    }
                    clean.Append(cur);
                }
            }
            return language.Name + " " + clean.ToString();
        }

        private bool IsLanguage(string cur)
        {
            foreach (Language language in Languages)
            {
                if (String.Compare(language.Name, cur, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }
		
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.toolbar = new NntpApp.controls.XToolbar();
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.BackColor = System.Drawing.SystemColors.Control;
            this.toolbar.BoundsSpacing = 2;
            this.toolbar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolbar.ItemSpacing = 10;
            this.toolbar.Location = new System.Drawing.Point(0, 0);
            this.toolbar.MarginBottom = 5;
            this.toolbar.MarginLeft = 10;
            this.toolbar.MarginRight = 10;
            this.toolbar.MarginTop = 5;
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(216, 24);
            this.toolbar.TabIndex = 0;
            // 
            // LanguageSelectControl
            // 
            this.Controls.Add(this.toolbar);
            this.Name = "LanguageSelectControl";
            this.Size = new System.Drawing.Size(216, 24);
            this.EnabledChanged += new System.EventHandler(this.LanguageSelectControl_EnabledChanged);
            this.ResumeLayout(false);

        }

        private void LanguageSelectControl_EnabledChanged(object sender, EventArgs e)
        {
            // Keeps the flag buttons in step with the control's own enabled state.
            toolbar.Enabled = Enabled;
        }
    }
}
