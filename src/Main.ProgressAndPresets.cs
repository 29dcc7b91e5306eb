/*
 * Drives the main window's conversion progress display and its category and preset pickers.
 * Converter events report each file as it starts; these events are marshalled onto the UI thread
 * and update the progress dialog. When the background run completes, errors are counted and a
 * sound is played. The app extender is notified, and then either a report is shown or a shutdown
 * is requested. The category list is rebuilt with localized names, and presets are filtered by the
 * chosen category. The last selections are restored from the provider's saved indexes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Resources;

using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Utils;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.VideoUtils;

namespace FreeVideoToApp
{
    public sealed partial class Main : DvsMain
    {
        private void OnStartProcessingItem(object /*VideoConverter*/ sender, EventArgs<int> itemIndex)
        {
            // The event can arrive off the UI thread, so the handler re-invokes itself
            // synchronously on the UI thread with the same arguments and returns, so dialog
            // controls are touched only there.
            if (InvokeRequired)
            {
                Invoke(new EventHandler<EventArgs<int>>(OnStartProcessingItem), new object[] { sender, itemIndex });
                return;
            }
            // The trailing in-progress line is dropped before the file name and a fresh
            // in-progress line are appended, so only the newest file carries the in-progress
            // marker.
            progressDlg.RemoveLastProcessString();
            progressDlg.SetProgress(1);
            progressDlg.AddProcessString(new ProcessingString(conversionItems[itemIndex.Value].FileName, progressDlg.GetColor(ProgressColorKind.Current)));
            progressDlg.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress));
        }

        private void ProcessVideoConvertFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("Conversion finished");
            }

            // The last in-progress marker is cleared on every outcome, before the cancelled case
            // returns early.
            progressDlg.RemoveLastProcessString();
            this.Text = GetAppTitleWithVersion();
            ChangeProgressState(UIProgressState.NoProgress);

            // A cancelled run hides the dialog and returns before counting errors, playing a sound
            // or notifying the extender.
            if (e.Cancelled)
            {
                GetProgressForm().HideAndClear();
                showOfferScreen = false;
                return;
            }

            showOfferScreen = true;

            #region Checking the results

            // Each non-null entry in the converter's error list counts as one failed item; null
            // entries are skipped.
            int warningsCount = 0;

            //Building the conversion report

            foreach(BasicErrorInfo errorInfo in GetConverter().ErrorInfos)
            {
                if (errorInfo == null)
                    continue;
                ++warningsCount;
            }

            StringBuilder completedSb = new StringBuilder();
            Functions.FinishSound finishSound;

            if (warningsCount > 0)
            {
                finishSound = Functions.FinishSound.Stopped;
                completedSb.AppendFormat("Errors: {0}{1}", warningsCount.ToString(), GetNotConvertedSuffix());

                if (Log.IsErrorEnabled)
                {
                    Log.Error(completedSb.ToString());
                }
            }
            else
            {
                finishSound = Functions.FinishSound.Success;
                completedSb.Append(GetAllConvertedText());

                if (Log.IsInfoEnabled)
                {
                    Log.Info(completedSb.ToString());
                }
            }

            Functions.PlayFinishSound(finishSound);

            #endregion

            if (Log.IsTraceEnabled)
            {
                Log.Trace("Raising OnAllItemsComplete");
            }

            appExtender.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.OnAllItemsComplete, null, new Point(PresetInfo.VideoWidth, PresetInfo.VideoHeight), null);

            if (Log.IsTraceEnabled)
            {
                Log.Trace("Raising PostConvert");
            }

            appExtender.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.PostConvert, this, GetTempFolder(), warningsCount);

            object completed = appExtender.Get(DVDVideoSoft.AppFxApi.Defs.PN.Completed);
            // Closing stays enabled only if it was already on and the extender reports Completed
            // as true; a missing value counts as false.
            closeWhenComplete = closeWhenComplete & (completed != null && (bool)completed);

            // The shutdown setting defaults to Off when unset, so the report is shown unless it is
            // explicitly On.
            if (GetProvider().Get(DVDVideoSoft.AppFxApi.Defs.PN.ShutDown, DVDVideoSoft.AppFxApi.Defs.PC_ONOFF.Off) != DVDVideoSoft.AppFxApi.Defs.PC_ONOFF.On)
            {
                //Showing the report

                if (warningsCount == 0)
                {
                    GetProgressForm().AddProcessString(new ProcessingString(ProcessingString.StringKind.Success));
                }
                else if (warningsCount < fileList.Items.Count)
                {
                    GetProgressForm().AddProcessString(GetSomeNotConvertedText(), FormProgress.CommonIcons.Info, GetProgressForm().GetColor(ProgressColorKind.Current));
                }
                else
                {
                    GetProgressForm().AddProcessString(GetNoneConvertedText(), FormProgress.CommonIcons.Error, GetProgressForm().GetColor(ProgressColorKind.Error));
                }

                GetProgressForm().DisplayMode = ProgressDisplayMode.Completed;

                if (closeWhenComplete)
                {
                    GetProgressForm().HideAndClear();

                    if (Log.IsTraceEnabled)
                    {
                        Log.Trace("Progress window closed");
                    }

                    // The progress timer restarts with a limit of 0 after the window is closed
                    // here, and with 50 on the shutdown path.
                    StartProgressTimer(0);
                }

                if (Log.IsTraceEnabled)
                {
                    Log.Trace("Conversion report shown");
                }
            }
            else
            {
                GetProgressForm().HideAndClear();

                if (Log.IsTraceEnabled)
                {
                    Log.Trace("Shutting down");
                }

                Functions.Shutdown(false, true);
                StartProgressTimer(50);
            }
        }

        private void StartProgressTimer(int progress)
        {
            if (InvokeRequired)
            {
                Invoke(new VoidIntDelegate(this.StartProgressTimer), progress);
                return;
            }
            // The elapsed count is reset before the limit is set and the timer enabled, so each
            // start counts from zero.
            timerElapsed = 0;
            timerLimit = progress;
            timer1.Enabled = true;
        }

        private void CategoryComboBoxSelectCategory()
        {
            // The selection is captured before the items are cleared, because clearing a combo box
            // resets its SelectedIndex to -1.
            int selIndex = cmbFormat.SelectedIndex;

            cmbFormat.Items.Clear();

            foreach(string categName in presets.Categories)
            {
                string localizedCategName = (string)categoryResources.GetObject(categName);

                // Items show the localized name from categoryResources, falling back to the raw
                // category name when no resource text exists.
                cmbFormat.Items.Add(string.IsNullOrEmpty(localizedCategName) ? categName : localizedCategName);
            }

            if (selIndex == -1)
            {
                // The fallback argument is the current SelectedIndex, which is -1 after the clear,
                // so -1 comes back when nothing is saved.
                selIndex = GetProvider().Get(DVDVideoSoft.AppFxApi.Defs.PN.LastCategoryIndex, cmbFormat.SelectedIndex);
            }

            // A saved or previous index outside the new list, or -1, falls back to the default
            // category's position in the combo.
            if (selIndex >= cmbFormat.Items.Count || selIndex == -1)
            {
                cmbFormat.SelectedIndex = GetCategoryIndex(presets.DefaultCategory);
                return;
            }

            cmbFormat.SelectedIndex = selIndex;
        }

        private void FillPresetComboBox(int category)
        {
            // An out-of-range category is reset to the first one; -1 means no selection and leaves
            // the preset list untouched.
            if (category >= presets.Categories.Count)
            {
                category = 0;
            }

            if (category == -1)
            {
                return;
            }

            int selIndex = cmbProfile.SelectedIndex;

            string categFilter = presets.Categories[category];
            IList<Preset> list = new List<Preset>();

            foreach(Preset preset in presets.Presets)
            {
                // Presets are matched by exact equality with the raw, unlocalized category name.
                if (preset.Category == categFilter)
                {
                    list.Add(preset);
                }
            }

            cmbProfile.SetItems(GuiLib.CreateCustomItemsList(list));

            // The previous preset index is kept when it still fits the new list. Otherwise the
            // saved LastPresetIndex is used if valid, else the first preset. For example, previous
            // 3 with 2 presets, saved 5, selects 0.
            if (selIndex >= cmbProfile.Items.Count || selIndex == -1)
            {
                if (cmbProfile.Items.Count > 0)
                {
                    int lastIndex = GetProvider().Get(DVDVideoSoft.AppFxApi.Defs.PN.LastPresetIndex, 0);

                    if (lastIndex == -1 || cmbProfile.Items.Count <= lastIndex)
                    {
                        cmbProfile.SelectedIndex = 0;
                    }
                    else
                    {
                        cmbProfile.SelectedIndex = lastIndex;
                    }
                }
            }
            else
            {
                cmbProfile.SelectedIndex = selIndex;
            }

            cmbProfile.Refresh();
        }

        private int GetCategoryIndex(string defCateg)
        {
            // Combo items hold localized text, so the raw category name is translated the same way
            // before searching. The result is -1 when the text is absent.
            string localizedDefCateg = (string)categoryResources.GetObject(defCateg);

            if (!string.IsNullOrEmpty(localizedDefCateg))
            {
                defCateg = localizedDefCateg;
            }

            return cmbFormat.Items.IndexOf(defCateg);
        }

        private void CreateHoverButtonImages()
        {
            // Any failure loading the embedded images is ignored, so the filter and visibility
            // setup below still runs.
            try
            {
                btnTool4.UpdateImage(new Bitmap(Assembly.GetAssembly(typeof(Main)).GetManifestResourceStream("FreeVideoToiPhoneConverter.Resources.btn_open.png")));
                btnTool5.UpdateImage(new Bitmap(Assembly.GetAssembly(typeof(Main)).GetManifestResourceStream("FreeVideoToiPhoneConverter.Resources.btn_edit_mp4.png")));
                btnAction1.UpdateImage(new Bitmap(Assembly.GetAssembly(typeof(Main)).GetManifestResourceStream("FreeVideoToiPhoneConverter.Resources.advanced_settings.png")));
                btnAbout.UpdateImage(new Bitmap(Assembly.GetAssembly(typeof(Main)).GetManifestResourceStream("FreeVideoToiPhoneConverter.Resources.icon_button.png")));
            } 
            catch
            {
            }

            // btnAction2 is hidden unless the tags-editing property holds a true value.
            if (!FormattingFunctions.IsTrueValue(propman[App_TagsEditingEnabled_EN]))
            {
                btnAction2.Visible = false;
            }

            openFilesDialog.Filter = GetInputFileFilter();

            // An empty input filter is replaced by the generic all-video filter.
            if (string.IsNullOrEmpty(openFilesDialog.Filter))
            {
                openFilesDialog.Filter = VideoDefs.AllVideoFormatsFileDialogFilter;
            }
        }
    }
}
