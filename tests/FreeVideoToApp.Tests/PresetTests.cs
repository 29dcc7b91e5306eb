/*
 * Checks how the category and preset combo boxes are filled from the preset definitions and how
 * their choice is kept between starts. Tests that seed the registry or a user preset file call
 * Reset first and pass keepSettings, so Run does not wipe what they prepared. The cases are
 * restoring saved indices and falling back when they are out of range. They also cover hiding the
 * category box when the file holds a single category and setting aside an unreadable user file.
 * The last case saves an edited preset from the editor.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.PresetEditor;
using Microsoft.Win32;
using Xunit;
using static FreeVideoToApp.Tests.Window;

namespace FreeVideoToApp.Tests
{
    public class PresetTests
    {
        /// <summary>
        /// Compares combo items by their display text, as the boxes show them.
        /// </summary>
        private static string[] Items(ComboBox combo) { return combo.Items.Cast<object>().Select(i => i.ToString()).ToArray(); }

        [Fact]
        public void ChosenCategoryFillsPresetsAndIsSelectedAgainAtNextStart()
        {
            Run(main =>
            {
                Get<ComboBox>(main, "cmbFormat").SelectedIndex = 1;
                Assert.Equal(new[] { "iPod touch (480x320)", "iPod classic (320x240)" }, Items(Get<ComboBox>(main, "cmbProfile")));
                ComboBox profiles = Get<ComboBox>(main, "cmbProfile");
                profiles.DroppedDown = true;
                // The open drop-down list is held in ComboBox's private field listbox_ctrl; its
                // height must fit at least the first two item heights.
                Control list = (Control)typeof(ComboBox).GetField("listbox_ctrl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(profiles);
                Assert.True(list.Height >= profiles.GetItemHeight(0) + profiles.GetItemHeight(1), "the drop-down list shows both presets");
                profiles.DroppedDown = false;
                // Selecting the second preset and closing the window stores both indices; the next
                // window must select the same category and preset.
                Get<ComboBox>(main, "cmbProfile").SelectedIndex = 1;
                main.Close();
                Main next = Start();
                Assert.Equal("iPod", Get<ComboBox>(next, "cmbFormat").Text);
                Assert.Equal(1, Get<ComboBox>(next, "cmbProfile").SelectedIndex);
                next.Close();
            });
        }

        [Fact]
        public void SavedIndicesPastTheEndFallBackToDefaultCategoryAndFirstPreset()
        {
            // Reset clears settings before the registry is seeded; Run then gets keepSettings so
            // the seeded values survive.
            Reset();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
            {
                // Both indices lie past the end of the shown lists, so the window must fall back
                // to the default category and its first preset.
                key.SetValue("LastCategoryIndex", 7);
                key.SetValue("LastPresetIndex", 9);
            }
            Run(main =>
            {
                Assert.Equal("iPhone", Get<ComboBox>(main, "cmbFormat").Text);
                Assert.Equal(0, Get<ComboBox>(main, "cmbProfile").SelectedIndex);
            }, keepSettings: true);
        }

        [Fact]
        public void OneDefaultCategoryHidesTheCategoryComboAndABrokenUserFileIsSetAside()
        {
            Reset();
            // The user file's only category is also its DefaultCategory, leaving nothing to
            // choose, so the category combo and preset label are hidden and the list holds just
            // that preset.
            File.WriteAllText(UserPresets, "<Presets DefaultCategory=\"Default\"><Preset Name=\"Only\" Category=\"Default\" Extension=\".mp4\" VideoWidth=\"320\" VideoHeight=\"240\" VideoCodec=\"mpeg4\" AudioCodec=\"aac\" /></Presets>");
            Run(main =>
            {
                Assert.False(Get<ComboBox>(main, "cmbFormat").Visible);
                Assert.False(Get<Label>(main, "lblPreset").Visible);
                Assert.Equal(new[] { "Only" }, Items(Get<ComboBox>(main, "cmbProfile")));
            }, keepSettings: true);

            string folder = Path.GetDirectoryName(UserPresets);
            // Older set-aside copies are removed first, so the broken file is expected under the
            // name ending in (1).
            foreach (string old in Directory.GetFiles(folder, "*_broken*")) File.Delete(old);
            // This truncated XML cannot be parsed; the window must still show its three categories
            // and keep the file's text unchanged in FreeVideoToAppPresets_broken (1).xml.
            File.WriteAllText(UserPresets, "<Presets><Preset");
            Run(main =>
            {
                Assert.Equal(3, Get<ComboBox>(main, "cmbFormat").Items.Count);
                Assert.Equal("<Presets><Preset", File.ReadAllText(Path.Combine(folder, "FreeVideoToAppPresets_broken (1).xml")));
            }, keepSettings: true);
        }

        [Fact]
        public void PresetEditorSavesTheEditedPresetAndSelectsIt()
        {
            Run(main =>
            {
                // The first editor run renames the second preset but closes with Cancel, so the
                // preset combo keeps its shown text.
                Answer(form =>
                {
                    PresetEditorForm editor = form as PresetEditorForm;
                    if (editor == null) return false;
                    ListBox list = (ListBox)editor.Controls["lstPresets"];
                    list.SelectedIndex = 1;
                    ((Preset)((PropertyGrid)editor.Controls["grid"]).SelectedObject).Name = "My iPhone";
                    editor.CancelButton.PerformClick();
                    return true;
                });
                Click(main, "OnAction1Click");
                Assert.Equal("iPhone (480x320)", Get<ComboBox>(main, "cmbProfile").Text);

                // The second run makes the same change and confirms with the accept button; the
                // new preset must be listed, selected and written to the user preset file.
                Accept<PresetEditorForm>(editor =>
                {
                    ((ListBox)editor.Controls["lstPresets"]).SelectedIndex = 1;
                    ((Preset)((PropertyGrid)editor.Controls["grid"]).SelectedObject).Name = "My iPhone";
                });
                Click(main, "OnAction1Click");
                Assert.Equal(new[] { "iPhone (480x320)", "My iPhone" }, Items(Get<ComboBox>(main, "cmbProfile")));
                Assert.Equal(1, Get<ComboBox>(main, "cmbProfile").SelectedIndex);
                Assert.Contains("Name=\"My iPhone\"", File.ReadAllText(UserPresets));
            });
        }
    }
}
