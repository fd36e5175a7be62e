/*
 * A single-window WinForms editor for a site project: a left sidebar switches between a project
 * page with text fields and theme chips, and a static page listing formats. The form's state is
 * the three text boxes plus the chosen theme string. All four are written to a text file under the
 * user's local application data folder whenever any of them changes. On startup the file, if
 * present, is read back before the change handlers are attached. Each value is stored on its own
 * line, with backslashes and line breaks escaped by Encode and restored by Decode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sitegen
{
    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread;
        /// SetCompatibleTextRenderingDefault must run before any window is created.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

    sealed class MainForm : Form
    {
        readonly Panel project;
        readonly Panel formats;
        readonly TextBox about;
        readonly TextBox nameBox;
        readonly TextBox thing;
        /// <summary>
        /// Resolves to the per-user LocalApplicationData folder plus Sitegen\project.txt;
        /// SaveProject creates the folder on demand.
        /// </summary>
        readonly string storePath;
        /// <summary>
        /// Starts as the first chip's name, so a fresh install shows that chip as selected until a
        /// saved theme replaces it.
        /// </summary>
        string theme = "одежда";

        public MainForm()
        {
            Text = "Sitegen";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(1080, 700);
            MinimumSize = new Size(860, 560);
            BackColor = Color.FromArgb(8, 10, 14);
            ForeColor = Color.FromArgb(244, 241, 234);
            Font = new Font("Segoe UI", 11f);
            storePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sitegen", "project.txt");

            var side = new Panel { Dock = DockStyle.Left, Width = 196, BackColor = Color.FromArgb(14, 16, 22) };
            var logo = new Label { Text = "SITEGEN", Dock = DockStyle.Top, Height = 64, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(18, 0, 0, 0), Font = new Font("Segoe UI", 11f, FontStyle.Bold) };
            var projectButton = MakeTab("Проект");
            var formatsButton = MakeTab("Форматы");
            // Top-docked controls stack in reverse order of adding, so the logo, added last, sits
            // above the project tab, which sits above the formats tab.
            projectButton.Dock = DockStyle.Top;
            formatsButton.Dock = DockStyle.Top;
            side.Controls.Add(formatsButton);
            side.Controls.Add(projectButton);
            side.Controls.Add(logo);

            var main = new Panel { Dock = DockStyle.Fill, Padding = new Padding(36, 28, 36, 24), BackColor = Color.FromArgb(8, 10, 14) };
            // Both pages fill the same area, and ShowPage keeps exactly one of them visible.
            project = new Panel { Dock = DockStyle.Fill, BackColor = main.BackColor };
            formats = new Panel { Dock = DockStyle.Fill, BackColor = main.BackColor, Visible = false };

            about = Field(); about.Multiline = true; about.Height = 140; about.ScrollBars = ScrollBars.Vertical;
            nameBox = Field();
            thing = Field();

            // Added bottom-up: with Dock = Top the last control added ends up highest, so the
            // title shows first and this note shows last.
            project.Controls.Add(Note("Описание остаётся в этом окне. Сцену из него соберём следующим шагом."));
            var themes = ThemeRow();
            project.Controls.Add(themes);
            project.Controls.Add(LabelOf("Тема"));
            project.Controls.Add(thing);
            project.Controls.Add(LabelOf("Что в кадре"));
            project.Controls.Add(nameBox);
            project.Controls.Add(LabelOf("Название"));
            project.Controls.Add(about);
            project.Controls.Add(LabelOf("Под что сайт"));
            project.Controls.Add(Title("Проект"));

            formats.Controls.Add(FormatBlock("Тихий объект", "Один предмет по центру. Много пустого поля."));
            formats.Controls.Add(FormatBlock("Плоскости", "Несколько слоёв расходятся в глубину за курсором."));
            formats.Controls.Add(FormatBlock("Крупный знак", "Имя на весь кадр. Мало слов."));
            formats.Controls.Add(FormatBlock("Предмет в кадре", "Продукт крупно. Камера близко, у объёма есть вес."));
            formats.Controls.Add(FormatBlock("Поле", "Частицы и оболочка, кадр дышит сам."));
            formats.Controls.Add(Title("Форматы"));

            main.Controls.Add(formats);
            main.Controls.Add(project);
            Controls.Add(main);
            Controls.Add(side);

            projectButton.Click += delegate { ShowPage(project, projectButton, formatsButton); };
            formatsButton.Click += delegate { ShowPage(formats, formatsButton, projectButton); };
            // Sets the initial tab highlight; the project page is already visible and formats
            // hidden.
            ShowPage(project, projectButton, formatsButton);

            // Paints the default theme's chip; LoadProject repaints it if the file holds another
            // theme.
            PaintChips(themes);
            // Must run before the TextChanged handlers below; otherwise setting nameBox would save
            // at once and overwrite the stored description and thing fields with empty text before
            // they are read.
            LoadProject();
            about.TextChanged += delegate { SaveProject(); };
            nameBox.TextChanged += delegate { SaveProject(); };
            thing.TextChanged += delegate { SaveProject(); };
        }

        static Button MakeTab(string text)
        {
            var b = new Button
            {
                Text = text, Height = 44, FlatStyle = FlatStyle.Flat,
                TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(16, 0, 0, 0),
                ForeColor = Color.FromArgb(244, 241, 234), BackColor = Color.FromArgb(14, 16, 22),
                Cursor = Cursors.Hand
            };
            // Removes the flat-style border so the tab reads as a plain strip; its background
            // colour then marks the active tab.
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        static Label Title(string text)
        {
            return new Label
            {
                Text = text, Dock = DockStyle.Top, Height = 48,
                Font = new Font("Segoe UI", 22f, FontStyle.Regular), ForeColor = Color.FromArgb(244, 241, 234)
            };
        }

        static Label LabelOf(string text)
        {
            return new Label
            {
                Text = text.ToUpper(), Dock = DockStyle.Top, Height = 26,
                ForeColor = Color.FromArgb(150, 156, 168), Font = new Font("Segoe UI", 9f)
            };
        }

        static TextBox Field()
        {
            return new TextBox
            {
                Dock = DockStyle.Top, BorderStyle = BorderStyle.FixedSingle,
                BackColor = Color.FromArgb(16, 19, 26), ForeColor = Color.FromArgb(244, 241, 234),
                Font = new Font("Segoe UI", 12f)
            };
        }

        static Label Note(string text)
        {
            return new Label { Text = text, Dock = DockStyle.Top, Height = 48, ForeColor = Color.FromArgb(150, 156, 168) };
        }

        Panel ThemeRow()
        {
            // WrapContents is false, so chips that do not fit stay on one row and are cut off
            // rather than wrapping.
            var row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 46, FlowDirection = FlowDirection.LeftToRight, WrapContents = false, BackColor = Color.FromArgb(8, 10, 14) };
            var names = new[] { "одежда", "еда", "предмет", "компания" };
            foreach (var n in names)
            {
                var b = new Button
                {
                    Text = n, AutoSize = true, FlatStyle = FlatStyle.Flat,
                    Margin = new Padding(0, 0, 8, 0), Padding = new Padding(10, 4, 10, 4),
                    ForeColor = Color.FromArgb(244, 241, 234), BackColor = Color.FromArgb(16, 19, 26), Cursor = Cursors.Hand,
                    Tag = n
                };
                b.FlatAppearance.BorderColor = Color.FromArgb(60, 68, 82);
                // Each chip's Tag holds its theme name; a click stores it, recolours every chip in
                // this row and saves immediately, because theme changes raise no TextChanged.
                b.Click += delegate { theme = (string)b.Tag; PaintChips(row); SaveProject(); };
                row.Controls.Add(b);
            }
            return row;
        }

        void PaintChips(Panel row)
        {
            foreach (Control c in row.Controls)
            {
                var b = c as Button;
                if (b == null) continue;
                // A chip is lit only when its Tag equals theme exactly, so a saved theme that
                // matches no chip leaves every chip unlit.
                var on = (string)b.Tag == theme;
                b.BackColor = on ? Color.FromArgb(244, 241, 234) : Color.FromArgb(16, 19, 26);
                b.ForeColor = on ? Color.FromArgb(16, 18, 22) : Color.FromArgb(244, 241, 234);
            }
        }

        static Panel FormatBlock(string title, string text)
        {
            var p = new Panel { Dock = DockStyle.Top, Height = 72, Padding = new Padding(0, 8, 0, 8), BackColor = Color.FromArgb(8, 10, 14) };
            var t = new Label { Text = title, Dock = DockStyle.Top, Height = 24, Font = new Font("Segoe UI", 12f, FontStyle.Bold), ForeColor = Color.FromArgb(244, 241, 234) };
            var s = new Label { Text = text, Dock = DockStyle.Top, Height = 24, ForeColor = Color.FromArgb(170, 176, 188) };
            // Added in reverse so the title label, added last, docks above the description.
            p.Controls.Add(s);
            p.Controls.Add(t);
            return p;
        }

        void ShowPage(Panel page, Button active, Button other)
        {
            project.Visible = page == project;
            formats.Visible = page == formats;
            active.BackColor = Color.FromArgb(28, 32, 42);
            other.BackColor = Color.FromArgb(14, 16, 22);
        }

        void LoadProject()
        {
            if (!System.IO.File.Exists(storePath)) return;
            var lines = System.IO.File.ReadAllLines(storePath);
            if (lines.Length > 0) nameBox.Text = Decode(lines[0]);
            if (lines.Length > 1) thing.Text = Decode(lines[1]);
            if (lines.Length > 2) theme = Decode(lines[2]);
            // Any lines past index 3 are joined back with "\n" before decoding, so a description
            // saved across several physical lines is still read as one text.
            if (lines.Length > 3) about.Text = Decode(string.Join("\n", Slice(lines, 3)));
            // The theme row is the only FlowLayoutPanel added to the project page, so the first
            // one found is it.
            PaintChips(FindThemeRow());
        }

        FlowLayoutPanel FindThemeRow()
        {
            foreach (Control c in project.Controls)
            {
                var row = c as FlowLayoutPanel;
                if (row != null) return row;
            }
            return null;
        }

        static string[] Slice(string[] lines, int from)
        {
            var rest = new string[lines.Length - from];
            Array.Copy(lines, from, rest, 0, rest.Length);
            return rest;
        }

        void SaveProject()
        {
            // CreateDirectory succeeds without error when the folder already exists, so it can run
            // on every save; the whole file is rewritten on each keystroke.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(storePath));
            System.IO.File.WriteAllLines(storePath, new[] { Encode(nameBox.Text), Encode(thing.Text), Encode(theme), Encode(about.Text) });
        }

        static string Encode(string value)
        {
            // Backslashes are doubled first so that the "\n" escape added afterwards is not
            // doubled too; carriage returns are dropped. For example, a\b, a line break, then c
            // becomes a\\b\nc, which keeps each field on one line.
            return (value ?? "").Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n");
        }

        static string Decode(string value)
        {
            var text = value ?? "";
            var result = new System.Text.StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                // A backslash as the last character, or one followed by anything other than n or a
                // backslash, falls through and is kept as is, so "\t" stays two characters.
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    var next = text[i + 1];
                    // The escape becomes Environment.NewLine, which restores the "\r\n" breaks a
                    // multiline TextBox uses on Windows even though Encode stripped the "\r".
                    if (next == 'n') { result.Append(Environment.NewLine); i++; continue; }
                    if (next == '\\') { result.Append('\\'); i++; continue; }
                }
                result.Append(text[i]);
            }
            return result.ToString();
        }
    }
}
