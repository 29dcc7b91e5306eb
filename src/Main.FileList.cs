/*
 * Manages the main window's source file list: adding files from an open-file dialog, removing the
 * selected entries or all of them, tracking a single selected index, choosing the audio track of
 * the selected item, and starting conversion. To convert, the app extender is first offered the
 * whole job through OnMainAction. If it does not take the job, conversion items are built, shown
 * to the extender, and handed to the progress form under a simple or detailed view. Adding and
 * deleting files send ItemsChanged to the extender. Selection changes restart timer2 and close any
 * open player preview.
 */
namespace FreeVideoToApp
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using DVDVideoSoft.AppFx;
    using DVDVideoSoft.AppFxApi;
    using DVDVideoSoft.Controls;
    using DVDVideoSoft.DialogForms;
    using DVDVideoSoft.PresetEditor;
    using DVDVideoSoft.Resources;
    using DVDVideoSoft.Utils;
    using DVDVideoSoft.VideoUtils;

    public sealed partial class Main : DvsMain
    {
        private void bConvert_Click(object sender, EventArgs e)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("bConvert_Click()");
            }
            if (Log.IsTraceEnabled)
            {
                Log.Trace("  AppExtender.DoAction(OnMainAction)");
            }
            // The extender sees the items before anything else; only a non-null boxed true counts
            // as handled, so null or false falls through to the built-in conversion.
            object handled = appExtender.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.OnMainAction, this, GetConversionItems(false), null);
            if ((handled != null) && (bool)handled)
            {
                if (Log.IsInfoEnabled)
                {
                    Log.Info("  OnMainAction handled by AppExtender");
                }
                return;
            }
            BeforeConversion(GetMainForm());
            if (fileList.SelectedItems.Count <= 1)
            {
                GetProgressForm().DisplayMode = ProgressDisplayMode.ProgressSimple;
            }
            else
            {
                GetProgressForm().DisplayMode = ProgressDisplayMode.ProgressDetailed;
            }
            // The items are rebuilt after BeforeConversion and kept in the field only until they
            // are handed to the progress form, which clears the field afterwards.
            this.conversionItems = GetConversionItems(false);
            StringBuilder st = new StringBuilder();
            if (Log.IsDebugEnabled)
            {
                Log.Debug("  Conversion items:");
            }
            foreach (ConversionItem item in this.conversionItems)
            {
                // One builder is reused for every item, so it is emptied before each log line is
                // built.
                st.Remove(0, st.Length);
                st.AppendFormat("  infoOut.Filename: \"{0}\"", item.OutFileName);
                TrackSet ts = item.TrackSet as TrackSet;
                // A track count other than one is logged, so 3 tracks gives "-> 3 output files"
                // and an empty track set gives "-> 0 output files".
                if ((ts != null) && ((ts.Tracks.Count > 1) || (ts.Tracks.Count == 0)))
                {
                    st.AppendFormat("  -> {0} output files", ts.Tracks.Count);
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(st.ToString());
                }
            }
            if (Log.IsTraceEnabled)
            {
                Log.Trace("  OnCreateConversionItems");
            }
            appExtender.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.OnCreateConversionItems, this, conversionItems, null);
            // The view is chosen again from the final item count and overrides the choice made
            // from the selection earlier; two items give the detailed view, one gives the simple
            // view.
            GetProgressForm().DisplayMode = (conversionItems.Count > 1) ? ProgressDisplayMode.ProgressDetailed : ProgressDisplayMode.ProgressSimple;
            PassItemsToProgressForm(conversionItems);
            GetProgressForm().ShowProgressForm(GetMainForm());
            conversionItems = null;
        }

        private void AddList_Click(object sender, EventArgs e)
        {
            openFilesDialog.RestoreDirectory = true;
            openFilesDialog.Multiselect = true;
            StringBuilder builder = new StringBuilder();
            if (openFilesDialog.ShowDialog() == DialogResult.OK)
            {
                UseWaitCursor = true;
                Update();
                Cursor.Current = Cursors.WaitCursor;
                // The list is hidden while the new and existing files together exceed ten, so it
                // does not repaint once per added item; 4 new files plus 8 listed ones makes 12
                // and hides it.
                if ((openFilesDialog.FileNames.Length > 10) || ((openFilesDialog.FileNames.Length + fileList.Items.Count) > 10))
                {
                    fileList.Visible = false;
                }
                string[] fileNames = openFilesDialog.FileNames;
                for (int index = 0; index < fileNames.Length; index++)
                {
                    string fileName = fileNames[index];
                    // A failure on one file is recorded in the builder and does not stop the
                    // remaining files from being added.
                    try
                    {
                        AddItemToList(fileName);
                    }
                    catch (FileAdditionException ex)
                    {
                        builder.AppendFormat("{0}", Path.GetFileName(fileName));
                        // Duplicates are marked with a suffix in the message, while other addition
                        // errors are only logged.
                        if (ex.ErrorType == FileAdditionException.ErrorTypeEnum.AlreadyExist)
                        {
                            builder.AppendFormat("{0}", " - already in the list");
                        }
                        else if (Log.IsErrorEnabled)
                        {
                            Log.Error("Error while trying to add file to convert list: " + ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        builder.AppendFormat("{0}", Path.GetFileName(fileName));
                        if (Log.IsErrorEnabled)
                        {
                            Log.Error("Error while trying to add \"" + fileName + "\": " + ex.Message);
                        }
                    }
                }
            }
            // This runs outside the OK branch, so the list is visible again even when the dialog
            // was cancelled.
            fileList.Visible = true;
            // The last row is selected, focused and scrolled into view whenever the list has
            // items, including after a cancelled dialog.
            if (fileList.Items.Count > 0)
            {
                fileList.SelectedItems.Clear();
                fileList.Items[fileList.Items.Count - 1].Selected = true;
                fileList.Focus();
                fileList.Items[fileList.Items.Count - 1].Focused = true;
                fileList.EnsureVisible(fileList.Items.Count - 1);
                layoutAdjuster.UpdateListColumn();
            }
            Cursor.Current = Cursors.Default;
            UseWaitCursor = false;
            // All failed files are reported together in one message box after the loop.
            if (builder.Length > 0)
            {
                MessageBox.Show(this, FreeVideoToApp.Utils.GetLocalizedString("Unable to add some source file(s) to convert list.") + "\r\n" + builder.ToString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            if (Log.IsTraceEnabled)
            {
                Log.Trace("AddList - Finish");
            }
            appExtender.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.ItemsChanged, this, null, null);
        }

        private void UpdateSelectedIndex()
        {
            // The index stays -1 unless exactly one row is selected, so two selected rows also
            // give -1.
            lastSelectedIndex = -1;
            if ((fileList.Items.Count != 0) && (fileList.SelectedItems.Count == 1))
            {
                lastSelectedIndex = fileList.SelectedItems[0].Index;
            }
            UpdateButtonsState();
        }

        private void bDelSelect_Click(object sender, EventArgs e)
        {
            // Redraw is suspended here, so the early return must also call EndUpdate to keep the
            // calls balanced.
            fileList.BeginUpdate();
            int count = fileList.SelectedItems.Count;
            if (count < 1)
            {
                fileList.EndUpdate();
                return;
            }
            // The first selected index is remembered so a nearby row can be selected after
            // removal.
            int recToSel = fileList.SelectedItems[0].Index;
            // The count is captured beforehand and SelectedItems[0] is removed each time, because
            // the selection shrinks after every Remove; the play menu handler runs first for the
            // row loaded in the player.
            for (int i = 0; i < count; i++)
            {
                if (string.Equals(player.FileName, fileList.SelectedItems[0].Text))
                {
                    PlayMenuItem_Click(menuOption2, new EventArgs());
                }
                fileList.SelectedItems[0].Remove();
            }
            if (fileList.Focused && (fileList.FocusedItem != null))
            {
                fileList.FocusedItem.Selected = true;
                fileList.FocusedItem.EnsureVisible();
            }
            else if (fileList.Items.Count != 0)
            {
                // The index is clamped to the new end, so removing rows 3 and 4 from five leaves
                // three rows and moves the index from 3 to 2.
                if (recToSel >= fileList.Items.Count)
                {
                    recToSel = fileList.Items.Count - 1;
                }
                fileList.Items[recToSel].Focused = true;
                fileList.Items[recToSel].Selected = true;
            }
            fileList.Focus();
            fileList.EndUpdate();
            layoutAdjuster.UpdateListColumn();
            // This recomputes lastSelectedIndex and the button states from the newly selected row.
            UpdateSelectedIndex();
            if (Log.IsTraceEnabled)
            {
                Log.Trace("bDelSelect() - Finish");
            }
            appExtender.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.ItemsChanged, this, null, null);
        }

        private void FileList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stopping and starting the timer restarts its interval, so it ticks only after the
            // selection has stopped changing for that interval.
            timer2.Stop();
            timer2.Start();
            fileList.Refresh(false);
            // An open preview is closed and the play menu text is refreshed to match.
            if (player.IsOpen)
            {
                player.Close();
                menuOption2.Text = GetPlayMenuItemText();
            }
        }

        private void AudioStreamsSel_Click(object sender, EventArgs e)
        {
            ConversionItem tag = GetSelectedConversionItem();
            if (tag != null)
            {
                // The menu item's Tag holds the track id as a boxed int, which replaces the first
                // entry of the item's selected audio track ids.
                int index = (int)(sender as ToolStripMenuItem).Tag;
                ConversionInfo info = (ConversionInfo)tag.Info;
                info.SelectedAudioTrackIds[0] = index;
                (sender as ToolStripMenuItem).Checked = true;
            }
        }

        private void bClearList_Click(object sender, EventArgs e)
        {
            // Clearing the list also resets lastSelectedIndex to -1 and refreshes the buttons
            // through UpdateSelectedIndex.
            fileList.Items.Clear();
            layoutAdjuster.UpdateListColumn();
            UpdateSelectedIndex();
        }
    }
}
