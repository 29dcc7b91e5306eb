/*
 * Checks the window right after a fresh start with no files added. It expects three categories
 * with the first selected, two presets with the first selected, and the user's Personal folder
 * plus a separator as output folder. Of the toolbar buttons, only btnTool1 should be enabled.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static FreeVideoToApp.Tests.Window;

namespace FreeVideoToApp.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartedWindowShowsPresetFileCategoriesPresetsAndOutputFolder()
        {
            Run(main =>
            {
                ComboBox categories = Get<ComboBox>(main, "cmbFormat");
                Assert.Equal(new[] { "iPhone", "iPod", "Audio" }, categories.Items.Cast<object>().Select(i => i.ToString()));
                Assert.Equal("iPhone", categories.Text);
                ComboBox presets = Get<ComboBox>(main, "cmbProfile");
                Assert.Equal(new[] { "iPhone (480x320)", "iPhone 4 (960x640)" }, presets.Items.Cast<object>().Select(i => i.ToString()));
                Assert.Equal(0, presets.SelectedIndex);
                Assert.Equal(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar, Get<TextBox>(main, "txtOutputDir").Text);
                // The button's name is passed as the assertion message, so a failure names the
                // button.
                foreach (string button in new[] { "btnTool2", "btnTool3", "btnTool4", "btnTool5" })
                    Assert.False(Get<Button>(main, button).Enabled, button);
                Assert.True(Get<Button>(main, "btnTool1").Enabled);
            });
        }
    }
}
