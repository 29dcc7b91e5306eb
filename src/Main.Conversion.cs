/*
 * Part of the main form that fills the file list and runs conversion. AddItemToList opens each
 * file with the converter, reads its duration, frame rate, audio tracks and media tags, and stores
 * a ConversionItem in the row's Tag. GetConversionItems then walks either the selected rows or all
 * rows. For each one it builds the output path from the naming template and output folder, forces
 * the preset's extension, and appends indexes to avoid clashes. ConvertItems decides whether to
 * add the results to an iTunes playlist and hands the items and the selected preset to the
 * converter.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Text;

using DVDVideoSoft.Utils;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using Defs = DVDVideoSoft.AppFxApi.Defs;
using DVDVideoSoft.Controls;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.VideoUtils;

namespace FreeVideoToApp
{
   public sealed partial class Main : DvsMain
   {
      public  override void SetTheme(bool createBackgrounds)
      {
         // Border styles and the base theme are applied only when the theme loaded; otherwise
         // nothing changes.
         if (themeLoader.Loaded)
         {
            fileList.BorderStyle = themeLoader.IsBorderless ? BorderStyle.None : BorderStyle.FixedSingle;            
            txtOutputDir.BorderStyle = themeLoader.IsBorderless ? BorderStyle.None : BorderStyle.FixedSingle;            

            base.SetTheme(createBackgrounds);
         }
      }

      private void ConvertItems(IList<ConversionItem> items)
      {
         if (Log.IsDebugEnabled)
            Log.Debug("> converting");

         // Both sides are lowercased, so an extension such as ".MP3" still counts as MP3.
         bool extMp3 = (PresetInfo.Extension.ToLower() == AudioFormat.GetFormatExt(AudioFormat.ID.MP3));

         bool addMp4ForiTunes = false;

         // Each part of the iTunes decision starts false and stays false if its lookup throws.
         try
         {
            addMp4ForiTunes = this.IsiTunes4NetPresent() && Convert.ToInt32(this.GetProvider().GetInt(Defs.PN.CreateITunesPlaylist.ToString())) == 1;
         }
         catch
         {
            // suppress
         }

         bool playlistEnabled = false;

         try
         {
            playlistEnabled = FormattingFunctions.IsTrueValue(propman[iTunesPlaylistEnabled_PN]);
         }
         catch
         {
            // suppress
         }

         addMp4ForiTunes &= playlistEnabled;

         // The playlist is used only when iTunes is present, the provider setting equals 1, the
         // playlist property is true, and the output is MP3 or M4V.
         addMp4ForiTunes &= extMp3 || PresetInfo.Extension.ToLower() == VideoDefs.GetFormatExt(VideoDefs.Format.M4V);

         // The progress form is set to 1 before the converter starts.
         progressDlg = this.GetProgressForm();
         progressDlg.SetProgress(1);
         progressDlg.SetTotalProgress(1);


         Preset preset = PresetInfo;

         if (Log.IsInfoEnabled)
            Log.Info(string.Format("Conversion preset: name = '{0}', description = '{1}'", preset.Name, preset.Description));

         this.GetConverter().Convert(items, preset, addMp4ForiTunes);

         if (Log.IsDebugEnabled)
            Log.Debug("< converting");
      }

      /// <summary>
      /// Yields null when no profile is selected; otherwise it unwraps the Preset stored in the
      /// list item's Object.
      /// </summary>
      private Preset PresetInfo
      {
         get
         {
            if (cmbProfile.SelectedItem == null)
               return null;

            return ((cmbProfile.SelectedItem as CustomListItem<CustomListItemRow>).Object as Preset);
         }
      }

      private ConversionItem ProduceOutputName(ConversionItem item)
      {
         // The input's file name goes through the naming template and is then made safe before
         // being joined to the output folder. The same item instance is changed and returned.
         string outFile = FileUtils.MakeSafeName(this.NamingTemplate.MakeName(Path.GetFileName(item.FileName), true));

         item.OutFileName = Path.Combine(this.GetOutputFolder(), outFile);

         return item;
      }

      /// <summary>
      /// idx counts within the selected rows when isSelection is true, otherwise within all rows;
      /// each row's Tag must hold a ConversionItem.
      /// </summary>
      private ConversionItem CheckFileOutputName(int idx, string fileExt, bool isSelection, List<string> addedNames)
      {
         ConversionItem ci;

         if (isSelection)
         {
            ci = ((ConversionItem) fileList.SelectedItems[idx].Tag);
         }
         else
         {
            ci = ((ConversionItem) fileList.Items[idx].Tag);
         }

         ProduceOutputName(ci);

         // The comparison ignores case, so ".MP4" and ".mp4" match and the name is left alone.
         if (Path.GetExtension(ci.OutFileName).ToLower() != fileExt.ToLower())
         {
            ci.OutFileName = Path.ChangeExtension(ci.OutFileName, fileExt);
         }

         // The disk is checked only once. The loop below looks only at names already used in this
         // batch, not at files on disk.
         if (File.Exists(ci.OutFileName))
         {
            ci.OutFileName = FileUtils.AppendIndexToFileName(ci.OutFileName);
         }

         string newFileName = Path.GetFileNameWithoutExtension(ci.OutFileName);

         // addedNames holds names without extensions. So "a.avi" and "a.mkv" both map to "a" and
         // collide, and the second one keeps getting indexes until it is unique.
         while (addedNames.Contains(newFileName))
         {
            ci.OutFileName = FileUtils.AppendIndexToFileName(ci.OutFileName);
            newFileName = Path.GetFileNameWithoutExtension(ci.OutFileName);
         }

         return ci;
      }

      /// <summary>
      /// Expects items in the same order and count as the current selection, as
      /// GetConversionItems(true) returns them.
      /// </summary>
      private void UpdateSelectedItems(IList<ConversionItem> items)
      {
         for (int i = 0; i < fileList.SelectedItems.Count; i++)
         {
            fileList.SelectedItems[i].Tag = items[i];
         }
      }

      private IList<ConversionItem> GetConversionItems(bool isSelection)
      {
         List<ConversionItem> items = new List<ConversionItem>();

         Preset presetInfo = this.PresetInfo;

         List<string> addedNames = new List<string>();

         if (isSelection)
         {
            for (int i = 0; i < fileList.SelectedItems.Count; i++)
            {
               items.Add(CheckFileOutputName(i, presetInfo.Extension, isSelection, addedNames));
               // items[i] is the item just added, because the list grows in step with i.
               addedNames.Add(Path.GetFileNameWithoutExtension(items[i].OutFileName));
            }
         }
         else
         {
            for (int i = 0; i < fileList.Items.Count; i++)
            {
               items.Add(CheckFileOutputName(i, presetInfo.Extension, isSelection, addedNames));
               addedNames.Add(Path.GetFileNameWithoutExtension(items[i].OutFileName));
            }
         }

         return items;
      }

      public void AddItemToList(string fileName)
      {
         foreach (ListViewItem existing in fileList.Items)
         {
            // The check compares full paths and ignores case; a match throws AlreadyExist before
            // the converter opens anything.
            if (string.Compare(existing.Text, fileName, true) == 0)
               throw new FileAdditionException("", FileAdditionException.ErrorTypeEnum.AlreadyExist);
         }

         // The converter stays open until Close below, and the track and duration reads in between
         // depend on it.
         this.GetConverter().Open(fileName);

         // -1 marks an unknown duration, which leaves the duration column blank.
         double dur = -1;

         ConversionInfo info = new ConversionInfo();

         try
         {
            info.SelectedVideoTrackId = this.GetConverter().FirstVideoTrackIndex;
         }
         catch (Exception e)
         {
            if (Log.IsErrorEnabled)
               Log.Error("AVC: Can't get video track info: " + e);
         }

         try
         {
            dur = converter.Duration;

            info.Duration = dur;

            info.OriginalFrameRate = converter.OriginalFrameRate;
         }
         catch (Exception e)
         {
            if (Log.IsErrorEnabled)
               Log.Error("AVC: Can't get file related info: " + e);
         }

         string durationText;

         if (dur == -1)
         {
            durationText = string.Empty;
         }
         else
         {
            // Example: 3725.5 seconds gives 01:02:05.5000000, and the first 8 characters show
            // "01:02:05".
            TimeSpan duration = new TimeSpan((long)(dur * TimeSpan.TicksPerSecond));

            durationText = duration.ToString().Substring(0, 8);
         }

         if (Log.IsInfoEnabled)
         {
            StringBuilder log = new StringBuilder();

            // Bytes are divided by 1024 twice to give megabytes.
            double sizeMb = new FileInfo(fileName).Length / 1024f / 1024f;

            log.AppendFormat("Adding file: {0}, duration: {1}, size: {2:0.00} MB", fileName, dur.ToString(), sizeMb);

            Log.Info(log.ToString());
         }

         ListViewItem item = fileList.Items.Add(fileName);
         item.SubItems.Add(durationText);

         // The template extension follows the current preset and is empty when no profile is
         // selected.
         this.NamingTemplate.Extension = PresetExt();

         TrackSet tracks = this.GetConverter().GetAudioTracks() as TrackSet;

         this.GetConverter().Close();

         // If the file has any audio track, the first one is preselected as index 0; if it has
         // none, the selection is cleared.
         if (tracks.Tracks.Length > 0)
         {
            info.SelectedAudioTrackIds[0] = 0;
         }
         else
         {
            info.SelectedAudioTrackIds.Clear();
         }

         try
         {
            // Tags are read only when a reader exists and the format is taggable. A failure is
            // logged, and the file is still added without tags.
            if (this.tagsReader != null && VideoDefs.IsTaggableFormat(fileName))
            {
               TagsInfo tags = this.tagsReader.Read(fileName);

               if (tags != null)
               {
                  info.Artist  = tags.Artist;
                  info.Title   = tags.Title;
                  info.Genre   = tags.Genre;
                  info.Album   = tags.Album;
                  info.Year    = tags.Year;
                  info.Comment = tags.Comment;
                  info.Track   = tags.Track;
                  info.ArtworkFileName = tags.ArtworkFileName;
               }
            }
         }
         catch (Exception e)
         {
            if (Log.IsErrorEnabled)
               Log.Error("Media tags reading exception: " + e);
         }

         item.Tag = new ConversionItem(fileName, Path.GetFileNameWithoutExtension(fileName), info, tracks);

         // The new row becomes the last selected index.
         lastSelectedIndex = item.Index;

         if (Log.IsTraceEnabled)
            Log.Trace("File added to list");

         // The extender is notified only after the row and its ConversionItem exist.
         appExtender.DoAction(Defs.ACT.AddItem, this, null, null);
      }

      private bool IsiTunes4NetPresent()
      {
         // The null check caches the result. The value is set to false before probing, so a probe
         // that throws leaves it false and is never retried.
         if (this.iTunesPresent == null)
         {
            this.iTunesPresent = false;

            try
            {
               this.iTunesPresent = iTunesHelper.IsITtunesInstalled;
            }
            catch
            {
               // suppress
            }
         }

         return (bool)this.iTunesPresent;
      }

      private string PresetExt()
      {
         Preset presetInfo = this.PresetInfo;
         if (presetInfo != null)
            return presetInfo.Extension;
         else
            return "";
      }

      private ConversionItem GetSelectedConversionItem()
      {
         // Yields an item only when exactly one row is selected, otherwise null.
         return fileList.SelectedIndices.Count == 1 ? (ConversionItem)fileList.Items[fileList.SelectedIndices[0]].Tag : null;
      }

      private void SelectPreset(Preset val)
      {
         int idx = cmbProfile.IndexOf(val);

         // If the preset is not in the profile list, it is looked up in the full collection. If it
         // is absent there too, nothing changes; otherwise the format combo switches to its
         // category and the profile list is searched again.
         if (idx == -1)
         {
            idx = presets.Presets.IndexOf(val);

            if (idx == -1)
               return;

            cmbFormat.SelectedIndex = GetCategoryIndex(val.Category);

            idx = cmbProfile.IndexOf(val);
         }

         cmbProfile.SelectedIndex = idx;
         cmbProfile.Refresh();
      }

      private void btnBrowseOutFolder_Click(object sender, EventArgs e)
      {
         if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
         {
            txtOutputDir.Text = folderBrowserDialog.SelectedPath;
            // Tag is set to true only when the folder comes from the dialog.
            txtOutputDir.Tag = true;
            txtOutputDir.Refresh();
         }
      }

      private void OpenOutFolder(object sender, EventArgs e)
      {
         string folder = this.GetOutputFolder();

         // The folder is created first so it can be opened even before any output exists; this
         // does nothing if it already exists.
         Directory.CreateDirectory(folder);

         FileUtils.OpenDirectory(folder);
      }
   }
}
