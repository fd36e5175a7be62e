/*
 * Drives the real MainForm through its controls to check page switching, autosave and restore of a
 * small project store. Helpers find controls by their visible text in a flattened control tree:
 * tab buttons and theme chips by Text, pages as the parent of their title label, and text boxes by
 * their position next to their caption. Each test first gives the form its own temp folder through
 * Open. It then edits fields or clicks buttons, and checks either the four-line store file (name,
 * subject, theme, description) or a second form opened on the same folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Sitegen.Tests
{
    // Each test opens the real MainForm over a fresh XDG_DATA_HOME, which Mono takes as the local
    // application data folder, so the store is <folder>/Sitegen/project.txt.
    public class MainFormTests
    {
        /// <summary>
        /// Back color a theme chip has when selected; LitChips compares against it exactly, so a
        /// change to the form's selected color must be mirrored here.
        /// </summary>
        static readonly Color Lit = Color.FromArgb(244, 241, 234);
        /// <summary>
        /// The four theme chip captions, in the order LitChips reports them.
        /// </summary>
        static readonly string[] Themes = { "одежда", "еда", "предмет", "компания" };

        static string NewFolder()
        {
            // A GUID in the name keeps each test's store apart, so no saved file leaks between
            // tests.
            var folder = Path.Combine(Path.GetTempPath(), "sitegen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static Form Open(string folder)
        {
            // Set before MainForm is built, so the second form in NewWindowRestoresSavedProject
            // reads what the first one wrote under the same folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var form = new MainForm();
            form.Show();
            return form;
        }

        static string Store(string folder) { return Path.Combine(folder, "Sitegen", "project.txt"); }

        static Control[] All(Control root)
        {
            // Depth-first: each control is followed by all its descendants, so controls nested in
            // pages and panels are searched too.
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
        }

        /// <summary>
        /// Single throws on zero or several matches, so tab and chip captions must stay unique
        /// across the whole form.
        /// </summary>
        static Button Button(Form form, string text) { return All(form).OfType<Button>().Single(b => b.Text == text); }

        /// <summary>
        /// A page is found as the container holding its title label, and Visible on it tells which
        /// tab is shown.
        /// </summary>
        static Control Page(Form form, string title) { return All(form).OfType<Label>().Single(l => l.Text == title).Parent; }

        // Each field is added just before its caption, so it sits one index below it in Controls.
        static TextBox Field(Form form, string caption)
        {
            // Captions are shown in upper case, so the lookup upper-cases the given name.
            var label = All(form).OfType<Label>().Single(l => l.Text == caption.ToUpper());
            return (TextBox)label.Parent.Controls[label.Parent.Controls.GetChildIndex(label) - 1];
        }

        static string[] LitChips(Form form) { return Themes.Where(t => Button(form, t).BackColor == Lit).ToArray(); }

        [Fact]
        public void StartShowsProjectPageWithDefaultThemeLit()
        {
            using (var form = Open(NewFolder()))
            {
                Assert.Equal("Sitegen", form.Text);
                Assert.True(Page(form, "Проект").Visible);
                Assert.False(Page(form, "Форматы").Visible);
                Assert.Equal(new[] { "одежда" }, LitChips(form));
            }
        }

        [Fact]
        public void TabsSwitchPagesAndKeepTypedText()
        {
            using (var form = Open(NewFolder()))
            {
                Field(form, "Название").Text = "Shop";
                Button(form, "Форматы").PerformClick();
                Assert.False(Page(form, "Проект").Visible);
                Assert.True(Page(form, "Форматы").Visible);
                // The formats page is expected to hold exactly five direct Panel children.
                Assert.Equal(5, Page(form, "Форматы").Controls.OfType<Panel>().Count());
                Button(form, "Проект").PerformClick();
                Assert.True(Page(form, "Проект").Visible);
                Assert.Equal("Shop", Field(form, "Название").Text);
            }
        }

        [Fact]
        public void EachEditRewritesTheFileInItsLineOrder()
        {
            var folder = NewFolder();
            using (var form = Open(folder))
            {
                Field(form, "Название").Text = "Shop";
                // The first edit writes the whole file: empty subject and description, with the
                // default theme on line three.
                Assert.Equal(new[] { "Shop", "", "одежда", "" }, File.ReadAllLines(Store(folder)));
                Field(form, "Что в кадре").Text = "shoe";
                Assert.Equal("shoe", File.ReadAllLines(Store(folder))[1]);
                // A literal backslash-n next to a real line break checks that both are escaped, so
                // the description stays on one line.
                Field(form, "Под что сайт").Text = "line1 a\\nb" + Environment.NewLine + "line2";
                // The backslash is doubled and the line break becomes backslash-n, so the escaped
                // break cannot be confused with the text's own backslash-n.
                Assert.Equal(new[] { "Shop", "shoe", "одежда", "line1 a\\\\nb\\nline2" }, File.ReadAllLines(Store(folder)));
            }
        }

        [Fact]
        public void ChipClickLightsItAloneAndSavesTheTheme()
        {
            var folder = NewFolder();
            using (var form = Open(folder))
            {
                Button(form, "еда").PerformClick();
                Assert.Equal(new[] { "еда" }, LitChips(form));
                Assert.Equal(new[] { "", "", "еда", "" }, File.ReadAllLines(Store(folder)));
            }
        }

        [Fact]
        public void NewWindowRestoresSavedProject()
        {
            var folder = NewFolder();
            // Trailing backslashes and a literal backslash-n beside a line break check that
            // loading undoes exactly the escaping that saving applied.
            var about = "a\\nb\\\\" + Environment.NewLine + "c\\";
            using (var form = Open(folder))
            {
                Field(form, "Название").Text = "Shop";
                Field(form, "Что в кадре").Text = "shoe";
                Field(form, "Под что сайт").Text = about;
                Button(form, "компания").PerformClick();
            }
            using (var form = Open(folder))
            {
                Assert.Equal("Shop", Field(form, "Название").Text);
                Assert.Equal("shoe", Field(form, "Что в кадре").Text);
                Assert.Equal(about, Field(form, "Под что сайт").Text);
                Assert.Equal(new[] { "компания" }, LitChips(form));
            }
        }

        /// <summary>
        /// In these cases, a two-line file leaves the description empty and keeps the default
        /// theme, and an unknown theme on line three lights no chip. Lines after the fourth are
        /// joined to the description with line feeds, and empty first lines load as empty fields.
        /// </summary>
        [Theory]
        [InlineData("Shop\nshoe", "Shop", "shoe", "", "одежда")]
        [InlineData("Shop\nshoe\nнет\nd", "Shop", "shoe", "d", null)]
        [InlineData("Shop\nshoe\nеда\nfirst\nsecond", "Shop", "shoe", "first\nsecond", "еда")]
        [InlineData("\n\nеда\nd", "", "", "d", "еда")]
        public void LoadReadsHandWrittenFiles(string file, string name, string thing, string about, string chip)
        {
            var folder = NewFolder();
            Directory.CreateDirectory(Path.GetDirectoryName(Store(folder)));
            // The trailing line feed makes each case end like a normally saved text file.
            File.WriteAllText(Store(folder), file + "\n");
            using (var form = Open(folder))
            {
                Assert.Equal(name, Field(form, "Название").Text);
                Assert.Equal(thing, Field(form, "Что в кадре").Text);
                Assert.Equal(about, Field(form, "Под что сайт").Text);
                // A null chip means no chip is expected to be lit at all.
                Assert.Equal(chip == null ? new string[0] : new[] { chip }, LitChips(form));
            }
        }
    }
}
