/*
 * Checks the output folder box and the naming of output files, reading back what the window stored
 * as LastOutputFolder in the registry. One test covers typing absolute and relative folders,
 * choosing one in the folder browser, and opening the folder with the desktop's opener. The other
 * lists planned conversions through GetConversionItems. It checks that names get numbered suffixes
 * to avoid existing files and each other, and that a saved name template is used after a restart.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;
using Microsoft.Win32;
using Xunit;
using static FreeVideoToApp.Tests.Window;

namespace FreeVideoToApp.Tests
{
    public class OutputTests
    {
        /// <summary>
        /// Stored folders carry a trailing separator, so expected values append this one.
        /// </summary>
        private static readonly string Sep = Path.DirectorySeparatorChar.ToString();

        private static string Saved()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKey))
                return (string)key.GetValue("LastOutputFolder");
        }

        [Fact]
        public void TypedFolderIsCreatedAndSavedARelativeOneRevertsAndBrowseAndOpenUseTheFolder()
        {
            Run(main =>
            {
                string shown = Get<TextBox>(main, "txtOutputDir").Text;
                // A relative folder is not taken and the box falls back to what it showed; an
                // absolute one is created, shown with a trailing separator and saved.
                TypeOutputFolder(main, "relative");
                Assert.Equal(shown, Get<TextBox>(main, "txtOutputDir").Text);
                string typed = NewOutputFolder(main, "typed");
                Assert.Equal(typed + Sep, Get<TextBox>(main, "txtOutputDir").Text);
                Assert.True(Directory.Exists(typed));
                Assert.Equal(typed + Sep, Saved());
                TypeOutputFolder(main, "relative");
                Assert.Equal(typed + Sep, Get<TextBox>(main, "txtOutputDir").Text);

                FolderBrowserDialog browser = Get<FolderBrowserDialog>(main, "folderBrowserDialog");
                browser.SelectedPath = Media;
                // Only the folder browser has a Make New Folder button, so this answer skips other
                // modal forms and clicks OK, accepting the path set just above.
                Answer(form =>
                {
                    if (!form.Controls.OfType<Button>().Any(b => b.Text == "Make New Folder")) return false;
                    form.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    return true;
                });
                Click(main, "OnSelectClick");
                Assert.Equal(Media + Sep, Saved());

                Assert.Equal(Media + Sep, Opened(() => Click(main, "OnInputOpenDirClick")));
            });
        }

        [Fact]
        public void OutputNamesFollowTheTemplateAndNeverCollide()
        {
            Run(main =>
            {
                string outDir = NewOutputFolder(main, "names");
                string[] sources = { MakeMedia("b.avi"), MakeMedia("b.mp4"), MakeMedia("b.mkv") };
                AddFiles(main, sources);
                // An empty b.mp4 in the output folder pushes the first name to b (1).mp4; names
                // chosen for earlier rows count as taken too, so each further source named b gains
                // one more (1).
                File.WriteAllText(Path.Combine(outDir, "b.mp4"), "");
                IList<ConversionItem> items = (IList<ConversionItem>)Call(main, "GetConversionItems", false);
                Assert.Equal(new[] { "b (1).mp4", "b (1) (1).mp4", "b (1) (1) (1).mp4" }, items.Select(i => Path.GetFileName(i.OutFileName)));
                Assert.All(items, i => Assert.Equal(outDir + Sep, Path.GetDirectoryName(i.OutFileName) + Sep));
                // The second category writes .m4v, where nothing exists yet, so the first source
                // keeps its plain name.
                Get<ComboBox>(main, "cmbFormat").SelectedIndex = 1;
                items = (IList<ConversionItem>)Call(main, "GetConversionItems", false);
                Assert.Equal(new[] { "b.m4v", "b (1).m4v", "b (1) (1).m4v" }, items.Select(i => Path.GetFileName(i.OutFileName)));
                // With b (1).m4v taken on disk, the second row moves to b (2).m4v and the third
                // builds on that as b (2) (1).m4v.
                File.WriteAllText(Path.Combine(outDir, "b (1).m4v"), "");
                items = (IList<ConversionItem>)Call(main, "GetConversionItems", false);
                Assert.Equal(new[] { "b.m4v", "b (2).m4v", "b (2) (1).m4v" }, items.Select(i => Path.GetFileName(i.OutFileName)));

                // {Name} takes the source's base name, so b.avi becomes b-phone plus the
                // category's extension; checking it in a new window proves the template was
                // stored.
                Accept<NameFormatForm>(form => form.Controls["txtPattern"].Text = "{Name}-phone");
                Click(main, "OutputNamesMenuItem_Click");
                main.Close();
                Main next = Start();
                AddFiles(next, sources[0]);
                Assert.Equal("b-phone.m4v", Path.GetFileName(((IList<ConversionItem>)Call(next, "GetConversionItems", false))[0].OutFileName));
                next.Close();
            });
        }
    }
}
