/*
 * Handles button, timer, menu and list-view events for the main form of a conversion application.
 * The preset handler copies capability and extender data into presetEditorProps and shows the
 * editor modally. If the editor reports a change, the handler saves the returned presets, rebuilds
 * the format and profile combo boxes and restores the earlier selection where it still fits. The
 * options handler fills the shared property provider with iTunes, theme, culture and version
 * values and notifies appExtender before and after the dialog. It writes the provider to the
 * registry only when the dialog returns OK. The context-menu handlers enable items by selection
 * count and rebuild the audio track submenu for a single selected file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

namespace FreeVideoToApp
{
    public sealed partial class Main : DvsMain
    {
        private void EditPresetsButton_Click(object sender, EventArgs e)
        {
            IPresetEditor presetEditor;
            int formatIndex, presetIndex;
            Preset currentPreset;
            Preset selectedPreset;

            presetEditor = GetPresetEditor();

            // With no editor available the click does nothing.
            if (presetEditor == null)
            {
                return;
            }

            // The indices are captured before editing because both combo boxes are refilled
            // afterwards.
            formatIndex = cmbFormat.SelectedIndex;
            presetIndex = cmbProfile.SelectedIndex;

            presetEditorProps.Set(presetEditor.CapabilityKey, GetConverter().GetCapability());

            // The extender is added only once, and never when it is a DummyExtender; an existing
            // entry under ExtenderKey is kept.
            if (!(appExtender is DummyExtender) && !presetEditorProps.ContainsKey(presetEditor.ExtenderKey))
            {
                presetEditorProps.Set(presetEditor.ExtenderKey, appExtender);
            }

            presetEditor.Presets = presets;

            if (cmbProfile.SelectedItem != null)
            {
                currentPreset = (cmbProfile.SelectedItem as CustomListItem<CustomListItemRow>).Object as Preset;
            }
            else
            {
                // With no profile selected, an empty Preset is passed so the editor still receives
                // a current preset.
                currentPreset = new Preset();
            }

            // Edited presets are adopted and saved only when ShowModal returns true, but a
            // returned selectedPreset is still applied below either way.
            if (presetEditor.ShowModal(this, presetEditorProps, currentPreset, out selectedPreset))
            {
                presets = presetEditor.Presets;
                presets.Save();

                FillPresetComboBox(cmbFormat.SelectedIndex);

                cmbFormat.Items.Clear();

                foreach (string category in presets.Categories)
                {
                    cmbFormat.Items.Add(category);
                }

                // If the category list shrank, the saved index falls back to the first category;
                // for example, a saved index of 5 with 3 categories becomes 0.
                if (formatIndex >= cmbFormat.Items.Count)
                {
                    formatIndex = 0;
                }

                CategoryComboBoxSelectCategory();

                cmbFormat.SelectedIndex = formatIndex;

                // A saved index of 0 or -1 takes the else branch. Example: saved 2 with 4 profiles
                // reselects 2, while saved 2 with 2 profiles selects 0, and an empty list gets -1.
                if (presetIndex < cmbProfile.Items.Count && presetIndex > 0)
                {
                    cmbProfile.SelectedIndex = presetIndex;
                }
                else
                {
                    cmbProfile.SelectedIndex = cmbProfile.Items.Count > 0 ? 0 : -1;
                }

                cmbProfile.Refresh();
                cmbFormat.Refresh();
            }

            if (selectedPreset != null)
            {
                SelectPreset(selectedPreset);
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Each tick adds the timer interval to the running total, and the form closes once the
            // total exceeds timerLimit. With a 1000 interval and a 5000 limit, it closes on the
            // sixth tick (6000 > 5000).
            timerElapsed += (sender as Timer).Interval;

            if (timerElapsed > timerLimit)
            {
                Close();
            }
        }

        private void OptionsMenuItem_Click(object sender, EventArgs e)
        {
            string playlistEnabled;

            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug("Setup::main::FormClosing::1");
            }

            playlistEnabled = propman[iTunesPlaylistEnabled_PN];

            // iTunes presence is probed only when the playlist value is non-empty and passes both
            // DiffersIgnoringCase checks. Otherwise the options form is told iTunes is not
            // installed.
            if (!string.IsNullOrEmpty(playlistEnabled) && DiffersIgnoringCase(playlistEnabled, "PlaylistValueA") && DiffersIgnoringCase(playlistEnabled, "PlaylistValueB"))
            {
                GetProvider().Set(OptionsForm.ITunesInstalled_PN, IsiTunes4NetPresent());
            }
            else
            {
                GetProvider().Set(OptionsForm.ITunesInstalled_PN, false);
            }

            GetProvider().Set(Defs.PN.AvailableThemes.ToString(), availableThemes);
            // Without a theme loader the current theme is reported as an empty string.
            GetProvider().Set(Defs.PN.CurrentTheme.ToString(), themeLoader != null ? themeLoader.Name : "");
            GetProvider().Set(Defs.PN.CurrentCulture.ToString(), locMgr.CurrentCulture);
            GetProvider().Set(Defs.PN.VersionStr.ToString(), versionStr);

            GetOptionsForm();

            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("Setup::main::FormClosing::2");
            }

            // The extender hears BeforeConfigurationChanged before the dialog opens.
            // ConfigurationChanged below is sent whether or not the dialog was confirmed.
            appExtender.DoAction(Defs.ACT.BeforeConfigurationChanged, this, GetProvider(), null);

            // Settings are persisted under appRegKey only when the dialog returns OK.
            if (GetOptionsForm().ShowModal(GetProvider()) == DialogResult.OK)
            {
                ((IPropsSaveToHelper)GetProvider()).SaveTo(new RegistryPropsWriter(appRegKey));
            }

            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("Setup::main::FormClosing::3");
            }

            appExtender.DoAction(Defs.ACT.ConfigurationChanged, this, GetProvider(), null);

            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug("Setup::main::FormClosing::4");
            }
        }

        private void OutputNamesMenuItem_Click(object sender, EventArgs e)
        {
            // The name form receives the current preset's extension before it is shown.
            GetNameForm().Extension = PresetExt();
            GetNameForm().ShowDialog(this);
        }

        private void EditItemsMenuItem_Click(object sender, EventArgs e)
        {
            IList<ConversionItem> items = GetConversionItems(true);

            // Selected items are updated only when the tags form reports a confirmed edit.
            if (GetTagsForm().ShowModal(this, items))
            {
                UpdateSelectedItems(items);
            }
        }

        private void FilesContextMenu_Opening(object sender, CancelEventArgs e)
        {
            bool singleSelection;
            ConversionItem item;
            TrackSet trackSet;
            ToolStripItem trackMenuItem;
            ConversionInfo info;
            ToolStripMenuItem selectedTrackMenuItem;

            // Refresh needs exactly one selected file, and tag editing additionally needs
            // btnAction2 enabled.
            menuRefresh.Enabled = fileList.SelectedItems.Count == 1;
            menuEditTags.Enabled = menuRefresh.Enabled && btnAction2.Enabled;
            menuSelectAll.Enabled = fileList.Items.Count > 0;
            menuExportList.Enabled = menuSelectAll.Enabled;

            singleSelection = fileList.SelectedItems.Count == 1;

            // The && short-circuit keeps SelectedItems[0] from being read unless exactly one file
            // is selected. The DVD converter item simply mirrors the play item.
            menuOption2.Enabled = singleSelection && AudioFormat.IsPlayable(fileList.SelectedItems[0].Text);
            menuDvdVideoConverter.Enabled = menuOption2.Enabled;

            // The track submenu is cleared on every opening so tracks of a previously selected
            // file never remain. With zero or several files selected, it stays empty.
            menuAudioTrack.DropDownItems.Clear();

            if (!singleSelection)
            {
                return;
            }

            item = (ConversionItem)fileList.SelectedItems[0].Tag;
            trackSet = item.TrackSet as TrackSet;

            foreach (TrackSet.BasicTrackInfo track in trackSet.Tracks)
            {
                trackMenuItem = menuAudioTrack.DropDownItems.Add(track.Name, null, new EventHandler(AudioStreamsSel_Click));
                // The tag stores the track's InternalIndex for AudioStreamsSel_Click to read.
                trackMenuItem.Tag = track.InternalIndex;
            }

            info = (ConversionInfo)item.Info;

            // Only the first selected track id is checked, and it is used as the position of the
            // item in the drop-down.
            if (info.SelectedAudioTrackIds.Length > 0)
            {
                selectedTrackMenuItem = menuAudioTrack.DropDownItems[info.SelectedAudioTrackIds[0]] as ToolStripMenuItem;

                selectedTrackMenuItem.Checked = true;
            }
        }

        private void DvdVideoConverterMenuItem_Click(object sender, EventArgs e)
        {
            Process process = new Process();
            StringBuilder builder;
            string langid;

            // If the converter executable exists, it is launched with the UI culture name as its
            // argument. Otherwise a page address is built from the root URL, a locale id when one
            // exists and the program page part, then passed to FileUtils.OpenDirectory.
            process.StartInfo.FileName = Programs.GetAppPath(appAsmName);

            if (File.Exists(process.StartInfo.FileName))
            {
                process.StartInfo.Arguments = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                process.Start();

                return;
            }

            builder = new StringBuilder(Programs.CompanyRootUrl);
            langid = LocaleUtils.GetDvsLocaleId(System.Threading.Thread.CurrentThread.CurrentUICulture.Name, false);

            if (!string.IsNullOrEmpty(langid))
            {
                builder.AppendFormat("{0}", langid);
            }

            builder.Append(Programs.GetProgramPageUrlSubstring(Programs.ID.FreeDVDVideoConverter));

            FileUtils.OpenDirectory(builder.ToString());
        }

        private void SelectAllMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem listItem in fileList.Items)
            {
                listItem.Selected = true;
            }
        }

        private void RefreshMenuItem_Click(object sender, EventArgs e)
        {
            // timer2 is restarted before the list is refreshed.
            RestartTimer(timer2);
            RefreshList();
        }

        private void FilesListView_MouseUp(object sender, MouseEventArgs e)
        {
            // A click on empty space clears the selection, so the last item is reselected to keep
            // one file selected whenever the list is non-empty.
            if (fileList.SelectedIndices.Count == 0 && fileList.Items.Count > 0)
            {
                fileList.SelectedIndices.Add(fileList.Items.Count - 1);
            }
        }

        private void PlayMenuItem_Click(object sender, EventArgs e)
        {
            string fileName;
            bool isAudio;

            // Assumes at least one file is selected, which the context menu guarantees by enabling
            // this item only for a single selection.
            fileName = fileList.Items[fileList.SelectedIndices[0]].Text;
            // Anything not recognised as a video format is treated as audio.
            isAudio = !VideoDefs.IsVideoFormat(fileName);

            // For audio the item toggles, so a click while the player is open stops playback and
            // restores the Play text. Video is always reopened instead.
            if (isAudio && player.IsOpen)
            {
                player.Close();

                menuOption2.Text = GetPlayMenuItemText();

                return;
            }

            if (player.IsOpen)
            {
                player.Close();
            }

            player.Open(fileName);

            // If opening fails, the text is reset to Play and nothing is played.
            if (!player.IsOpen)
            {
                menuOption2.Text = GetPlayMenuItemText();

                return;
            }

            player.Play(false);

            // Only audio switches the item to Stop; video leaves the text unchanged.
            if (isAudio)
            {
                menuOption2.Text = GetStopMenuItemText();
            }
        }

        private void RestartMenuItem_Click(object sender, EventArgs e)
        {
            Restart(true);
        }

        private void NoOp_Click(object sender, EventArgs e)
        {
        }
    }
}
