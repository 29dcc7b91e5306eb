/*
 * Handles the main form's events: saving and loading the file list as text with one path per line,
 * checking and creating the output folder, moving selected list items up or down, accepting
 * dropped files, and updating button states when the application is idle. Import, drop and the
 * move buttons all work on fileList. Files enter the list through AddItemToList, and its
 * FileAdditionException is caught for each file, so one bad entry does not stop the rest. The
 * output folder box uses its Tag as an edited flag: the key handler sets it, and CheckOutputName
 * creates and saves the folder only while it is true.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Resources;
using Microsoft.Win32;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.Controls;
using DVDVideoSoft.Utils;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.AppFxApi;

namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{		
		///<see cref="Main.OnMenuExportClickedImpl"/>
		void OnMenuExportClickedImpl(object sender, EventArgs e)
		{
			int count;
			string line;
			StringBuilder text;
			System.IO.StreamWriter writer;
					
			if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
		
			// Each item's Text goes on its own line, which is the same format that import reads
			// back.
			count = fileList.Items.Count;
			text = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				line = String.Concat(fileList.Items[i].Text, Environment.NewLine);
				text.Append(line);
			}
				
			writer = new System.IO.StreamWriter(saveFileDialog.FileName);
			writer.Write(text.ToString());
			writer.Close();
		}
		
		///<see cref="Main.OnMenuImportClickedImpl"/>
		void OnMenuImportClickedImpl(object sender, EventArgs e)
		{
			System.IO.TextReader reader;
			string line;
			StringBuilder errors;
			
			if (openFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			// The list is cleared first, so an import replaces the current list rather than adding
			// to it.
			bClearList_Click(sender, e);
			errors = new StringBuilder();
			reader = new StreamReader(openFileDialog.FileName);
			// Reading stops at the end of the file or at the first empty line, so lines after a
			// blank line are not imported.
			while (!String.IsNullOrEmpty(line = reader.ReadLine()))
			{
				try
				{
					AddItemToList(line);
				}
				catch (FileAdditionException ex)
				{
					errors.AppendFormat("{0}", Path.GetFileName(line));
					// Only duplicates get an explanatory suffix; other failures show just the file
					// name and are written to the log.
					if (ex.ErrorType == FileAdditionException.ErrorTypeEnum.AlreadyExist)
					{
						errors.Append(" - already in the list");
					}
					else if (Log.IsErrorEnabled)
					{
						Log.Error(String.Concat("Unhandled exception: ", ex.ToString()));
					}
				}
			}
			reader.Close();				
			if (errors.Length > 0)
			{
				ShowMessage(String.Concat("Some files were not added:", Environment.NewLine, errors.ToString()), Application.ProductName);
			}
		}	

		///<see cref="Main.tbxPath_KeyDownImpl"/>
		void tbxPath_KeyDownImpl(object sender, KeyEventArgs e)
		{
			// Any key except Tab marks the text as edited, so moving through the box with Tab does
			// not trigger folder creation.
			if (e.KeyCode != Keys.Tab)
			{
				txtOutputDir.Tag = true;
			}
		}
		
		void CheckOutputName(object sender, EventArgs e)
		{
			string previousValue = GetProvider().GetString(Defs.PN.LastOutputFolder);
			try
			{
				// The result is ignored; the call only raises an ArgumentException when the text
				// has invalid path characters, which restores the last saved folder.
				Path.IsPathRooted(txtOutputDir.Text);
			}
			catch (ArgumentException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(String.Concat("CheckOutputName (for testDirName.Text) Exception:", ex.ToString(), "\tDir:"));
				}
				txtOutputDir.Text = previousValue;
				txtOutputDir.Tag = false;
				return;
			}

			// An empty or relative path also reverts to the saved folder and clears the edited
			// flag, so the steps below are skipped.
			if (txtOutputDir.Text == "" || !Path.IsPathRooted(txtOutputDir.Text))
			{
				txtOutputDir.Text = previousValue;
				txtOutputDir.Tag = false;
			}

			if (txtOutputDir.Tag == null || !(bool)txtOutputDir.Tag)
			{
				return;
			}

			// A trailing separator is added; for example, "C:\Videos" becomes "C:\Videos\".
			if (!txtOutputDir.Text.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				txtOutputDir.Text = txtOutputDir.Text + Path.DirectorySeparatorChar.ToString();
			}

			// On success the folder is stored in both the registry and the provider. On failure
			// the profile directory is used if it exists, and focus returns to the box.
			if (FileUtils.CreateDirectoryWithAlternate(txtOutputDir.Text, appPersonalProfileDir))
			{
				txtOutputDir.Tag = false;
				registry.SetValueSafe(Defs.PN.LastOutputFolder.ToString(), txtOutputDir.Text);
				GetProvider().Set(Defs.PN.LastOutputFolder, txtOutputDir.Text);
			}
			else
			{
				if (Directory.Exists(appPersonalProfileDir))
				{
					GetProvider().Set(Defs.PN.LastOutputFolder, appPersonalProfileDir);
					txtOutputDir.Text = appPersonalProfileDir;
				}
				txtOutputDir.Focus();
			}
		}


		void CategoryChanged(object sender, EventArgs e)
		{
			// The presets are refilled for the new category, and its index is stored as the last
			// used category.
			FillPresetComboBox((sender as ComboBox).SelectedIndex);
			GetProvider().Set(Defs.PN.LastCategoryIndex, (sender as ComboBox).SelectedIndex);
		}
		///<see cref="Main.OnApplicationIdleImpl"/>
		void OnApplicationIdleImpl(object sender, EventArgs e)
		{			
			if (Log.IsTraceEnabled)
			{							
				Log.Trace("ApplicationIdle");
			}
			
			appExtender.DoAction(Defs.ACT.CheckButtonsState, null, null, null);
		}

		/***Drag&Drop***/
		
		///<see cref="Main.FileList_DragEnterImpl"/>
		void FileList_DragEnterImpl(object sender, DragEventArgs e)
		{
	    	e.Effect = DragDropEffects.Copy;
		}

		///<see cref="FileList_DragDropImpl"/>
		void FileList_DragDropImpl(object sender, DragEventArgs e)
		{
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
			
			foreach(string item in files)
			{
				// A file is added only when its lowercased extension appears somewhere in the open
				// dialog's filter text; other files are skipped without a message.
				if (openFilesDialog.Filter.Contains(Path.GetExtension(item).ToLower()))
				{
					try
					{
						AddItemToList(item);
					}
					catch (FileAdditionException ex)
					{
						if (Log.IsErrorEnabled)
						{
							Log.Error(String.Concat("Dropped file not added: ", item, " ", ex.Message));
						}
					}
				}
			}

			if (fileList.Items.Count > 0)
			{
				fileList.EnsureVisible(fileList.Items.Count - 1);
			}
			layoutAdjuster.UpdateListColumn();
			UpdateSelectedIndex();
		}

		///<see cref="Main.btnUp_ClickImpl"/>
		void btnUp_ClickImpl(object sender, EventArgs e)
		{
			ListViewItem item;
			
			fileList.BeginUpdate();
			// If the first selected item is already at the top, nothing moves, so the selected
			// items keep their spacing.
			if (GetSelectedIndices(fileList).Count != 0 && GetSelectedIndices(fileList)[0] < 1)
			{
				fileList.EndUpdate();
				fileList.Focus();
				return;
			}

			// Items move in ascending order; with {2,3} selected, item 2 goes to 1, then item 3
			// goes to 2.
			foreach (int i in GetSelectedIndices(fileList))
			{
				item = fileList.Items[i];
				fileList.Items.RemoveAt(i);
				fileList.Items.Insert(i - 1, item);
				fileList.Focus();
				fileList.Items[i].Selected = false;
				fileList.Items[i - 1].Focused = true;
				fileList.Items[i - 1].Selected = true;
				fileList.Items[i - 1].EnsureVisible();
			}
			fileList.EndUpdate();
		}

		///<see cref="Main.btnDown_ClickImpl"/>
		void btnDown_ClickImpl(object sender, EventArgs e)
		{
			int count, i;
			ListViewItem item;
			
			fileList.BeginUpdate();
			count = GetSelectedIndices(fileList).Count;
			// Nothing moves when the last selected item is already at the bottom.
			if (count != 0 && GetSelectedIndices(fileList)[count - 1] > fileList.Items.Count - 2)
			{
				fileList.EndUpdate();
				fileList.Focus();
				return;
			}

			// Working from the last selection backwards keeps the indices of items not yet moved
			// valid; with five items and {2,3} selected, item 3 goes to 4, then item 2 goes to 3.
			for (i = count - 1; i >= 0; i--)
			{
				int index = GetSelectedIndices(fileList)[i];
				item = fileList.Items[index];
				fileList.Items.RemoveAt(index);
				fileList.Items.Insert(index + 1, item);
				fileList.Focus();
				fileList.Items[index].Selected = false;
				fileList.Items[index + 1].Focused = true;
				fileList.Items[index + 1].Selected = true;
				fileList.Items[index + 1].EnsureVisible();
			}
			fileList.EndUpdate();
		}
		
		///<see cref="Main.formMain_LoadImpl"/>
		void formMain_LoadImpl(object sender, EventArgs e)
		{		
		}
	}	
}
