using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Resources;
using System.Runtime.CompilerServices;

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
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStartProcessingItem(object /*VideoConverter*/ sender, EventArgs<int> itemIndex)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler<EventArgs<int>>(OnStartProcessingItem), new object[] { sender, itemIndex });
                return;
            }
            dcivFAVUYP.RemoveLastProcessString();
            dcivFAVUYP.SetProgress(1);
            dcivFAVUYP.AddProcessString(new ProcessingString(dCOv3pJxvm[itemIndex.Value].FileName, dcivFAVUYP.GetColor(ProgressColorKind.Current)));
            dcivFAVUYP.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessVideoConvertFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("Conversion finished");
            }

            dcivFAVUYP.RemoveLastProcessString();
            this.Text = GetAppTitleWithVersion();
            ChangeProgressState(UIProgressState.NoProgress);

            if (e.Cancelled)
            {
                GetProgressForm().HideAndClear();
                showOfferScreen = false;
                return;
            }

            showOfferScreen = true;

            #region Проверка результатов

            int warningsCount = 0;

            //Формируем отчет о результатах конвертации

            foreach(BasicErrorInfo eti in GetConverter().ErrorInfos)
            {
                if (eti == null)
                    continue;
                ++warningsCount;
            }

            StringBuilder completedSb = new StringBuilder();
            Functions.FinishSound finishSound;

            if (warningsCount > 0)
            {
                finishSound = Functions.FinishSound.Stopped;
                completedSb.AppendFormat("Errors: {0}{1}", warningsCount.ToString(), IhUUsCwXMNcTma1xlr());

                if (Log.IsErrorEnabled)
                {
                    Log.Error(completedSb.ToString());
                }
            }
            else
            {
                finishSound = Functions.FinishSound.Success;
                completedSb.Append(an());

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

            Qx3vAG71o8.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.OnAllItemsComplete, null, new Point(PresetInfo.VideoWidth, PresetInfo.VideoHeight), null);

            if (Log.IsTraceEnabled)
            {
                Log.Trace("Raising PostConvert");
            }

            Qx3vAG71o8.DoAction(DVDVideoSoft.AppFxApi.Defs.ACT.PostConvert, this, Pv7XhCW8R(), warningsCount);

            object completed = Qx3vAG71o8.Get(DVDVideoSoft.AppFxApi.Defs.PN.Completed);
            A9wvdEQyH9 = A9wvdEQyH9 & (completed != null && (bool)completed);

            if (GetProvider().Get(DVDVideoSoft.AppFxApi.Defs.PN.ShutDown, DVDVideoSoft.AppFxApi.Defs.PC_ONOFF.Off) != DVDVideoSoft.AppFxApi.Defs.PC_ONOFF.On)
            {
                //Показываем отчет

                if (warningsCount == 0)
                {
                    GetProgressForm().AddProcessString(new ProcessingString(ProcessingString.StringKind.Success));
                }
                else if (warningsCount < fileList.Items.Count)
                {
                    GetProgressForm().AddProcessString((string)VmUkr4pemwlxaxekoi(), FormProgress.CommonIcons.Info, GetProgressForm().GetColor(ProgressColorKind.Current));
                }
                else
                {
                    GetProgressForm().AddProcessString((string)LgxtVvK5fhUWT8clYR(), FormProgress.CommonIcons.Error, GetProgressForm().GetColor(ProgressColorKind.Error));
                }

                GetProgressForm().DisplayMode = ProgressDisplayMode.Completed;

                if (A9wvdEQyH9)
                {
                    GetProgressForm().HideAndClear();

                    if (Log.IsTraceEnabled)
                    {
                        Log.Trace("Progress window closed");
                    }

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartProgressTimer(int progress)
        {
            if (InvokeRequired)
            {
                Invoke(new VoidIntDelegate(this.StartProgressTimer), progress);
                return;
            }
            yUdvwku6ul = 0;
            t9Mvp88eBT = progress;
            timer1.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CategoryComboBoxSelectCategory()
        {
            int selIndex = cmbFormat.SelectedIndex;

            cmbFormat.Items.Clear();

            foreach(string categName in AovvGYH0M5.Categories)
            {
                string localizedCategName = (string)JBUvX97t2G.GetObject(categName);

                cmbFormat.Items.Add(string.IsNullOrEmpty(localizedCategName) ? categName : localizedCategName);
            }

            if (selIndex == -1)
            {
                selIndex = GetProvider().Get(DVDVideoSoft.AppFxApi.Defs.PN.LastCategoryIndex, cmbFormat.SelectedIndex);
            }

            if (selIndex >= cmbFormat.Items.Count || selIndex == -1)
            {
                cmbFormat.SelectedIndex = GetCategoryIndex(AovvGYH0M5.DefaultCategory);
                return;
            }

            cmbFormat.SelectedIndex = selIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillPresetComboBox(int category)
        {
            if (category >= AovvGYH0M5.Categories.Count)
            {
                category = 0;
            }

            if (category == -1)
            {
                return;
            }

            int selIndex = cmbProfile.SelectedIndex;

            string categFilter = AovvGYH0M5.Categories[category];
            IList<Preset> list = new List<Preset>();

            foreach(Preset preset in AovvGYH0M5.Presets)
            {
                if (preset.Category == categFilter)
                {
                    list.Add(preset);
                }
            }

            cmbProfile.SetItems(GuiLib.CreateCustomItemsList(list));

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetCategoryIndex(string defCateg)
        {
            string localizedDefCateg = (string)JBUvX97t2G.GetObject(defCateg);

            if (!string.IsNullOrEmpty(localizedDefCateg))
            {
                defCateg = localizedDefCateg;
            }

            return cmbFormat.Items.IndexOf(defCateg);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateHoverButtonImages()
        {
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

            if (!FormattingFunctions.IsTrueValue(propman[App_TagsEditingEnabled_EN]))
            {
                btnAction2.Visible = false;
            }

            openFilesDialog.Filter = GetInputFileFilter();

            if (string.IsNullOrEmpty(openFilesDialog.Filter))
            {
                openFilesDialog.Filter = VideoDefs.AllVideoFormatsFileDialogFilter;
            }
        }
    }
}
