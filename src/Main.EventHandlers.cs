using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Resources;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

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
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnMenuExportClickedImpl(object sender, EventArgs e)
		{
			int ncheck;
			string line;
			StringBuilder text;
			System.IO.StreamWriter writer;
					
			if (u3lbNAetqq.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
		
			ncheck = ZGjvkjKp60.Items.Count;
			text = new StringBuilder();
			for (int i = 0; i < ncheck; i++)
			{
				line = String.Concat(ZGjvkjKp60.Items[i].Text, Environment.NewLine);
				text.Append(line);
			}
				
			writer = new System.IO.StreamWriter(u3lbNAetqq.FileName);
			writer.Write(text.ToString());
			writer.Close();
		}
		
		///<see cref="Main.OnMenuImportClickedImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnMenuImportClickedImpl(object sender, EventArgs e)
		{
			System.IO.TextReader reader;
			string line;
			StringBuilder errors;
			
			if (MjibTgdyky.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}

			nxoqG5AYv(sender, e);
			errors = new StringBuilder();
			reader = new StreamReader(MjibTgdyky.FileName);
			while (!String.IsNullOrEmpty(line = reader.ReadLine()))
			{
				try
				{
					AddItemToList(line);
				}
				catch (FileAdditionException ex)
				{
					errors.AppendFormat("{0}", Path.GetFileName(line));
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
				ba(String.Concat("Some files were not added:", Environment.NewLine, errors.ToString()), Application.ProductName);
			}
		}	

		///<see cref="Main.tbxPath_KeyDownImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void tbxPath_KeyDownImpl(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Tab)
			{
				v7EvMVLxTj.Tag = true;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void CheckOutputName(object e, EventArgs o)
		{
			string previousValue = GetProvider().GetString(Defs.PN.LastOutputFolder);
			try
			{
				Path.IsPathRooted(v7EvMVLxTj.Text);
			}
			catch (ArgumentException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(String.Concat("CheckOutputName (for testDirName.Text) Exception:", ex.ToString(), "\tDir:"));
				}
				v7EvMVLxTj.Text = previousValue;
				v7EvMVLxTj.Tag = false;
				return;
			}

			if (v7EvMVLxTj.Text == "" || !Path.IsPathRooted(v7EvMVLxTj.Text))
			{
				v7EvMVLxTj.Text = previousValue;
				v7EvMVLxTj.Tag = false;
			}

			if (v7EvMVLxTj.Tag == null || !(bool)v7EvMVLxTj.Tag)
			{
				return;
			}

			if (!v7EvMVLxTj.Text.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				v7EvMVLxTj.Text = v7EvMVLxTj.Text + Path.DirectorySeparatorChar.ToString();
			}

			if (FileUtils.CreateDirectoryWithAlternate(v7EvMVLxTj.Text, appPersonalProfileDir))
			{
				v7EvMVLxTj.Tag = false;
				registry.SetValueSafe(Defs.PN.LastOutputFolder.ToString(), v7EvMVLxTj.Text);
				GetProvider().Set(Defs.PN.LastOutputFolder, v7EvMVLxTj.Text);
			}
			else
			{
				if (Directory.Exists(appPersonalProfileDir))
				{
					GetProvider().Set(Defs.PN.LastOutputFolder, appPersonalProfileDir);
					v7EvMVLxTj.Text = appPersonalProfileDir;
				}
				v7EvMVLxTj.Focus();
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		void CategoryChanged(object e, EventArgs o)
		{
			ab((e as ComboBox).SelectedIndex);
			GetProvider().Set(Defs.PN.LastCategoryIndex, (object)(e as ComboBox).SelectedIndex);
		}
		///<see cref="Main.OnApplicationIdleImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnApplicationIdleImpl(object sender, EventArgs e)
		{			
			if (Log.IsTraceEnabled)
			{							
				Log.Trace("ApplicationIdle");
			}
			
			Qx3vAG71o8.DoAction(Defs.ACT.CheckButtonsState, null, null, null);
		}

		/***Drag&Drop***/
		
		///<see cref="Main.Form_DragEnterImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void Form_DragEnterImpl(object sender, DragEventArgs e)
		{
	    	e.Effect = DragDropEffects.Copy;
		}

		///<see cref="buttonDelete_DragDropImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void buttonDelete_DragDropImpl(object sender, DragEventArgs e)
		{
			string[] lista = (string[])e.Data.GetData(DataFormats.FileDrop);
			
			foreach(string item in lista)
			{
				if (gDDv95Xisl.Filter.Contains(Path.GetExtension(item).ToLower()))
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

			if (ZGjvkjKp60.Items.Count > 0)
			{
				ZGjvkjKp60.EnsureVisible(ZGjvkjKp60.Items.Count - 1);
			}
			r.Invoke();
			vcUyOkuSV();
		}

		///<see cref="Main.btnUp_ClickImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void btnUp_ClickImpl(object sender, EventArgs e)
		{
			ListViewItem item;
			
			ZGjvkjKp60.BeginUpdate();
			if (ap(ZGjvkjKp60).Count != 0 && ap(ZGjvkjKp60)[0] < 1)
			{
				ZGjvkjKp60.EndUpdate();
				ZGjvkjKp60.Focus();
				return;
			}

			foreach (int i in ap(ZGjvkjKp60))
			{
				item = ZGjvkjKp60.Items[i];
				ZGjvkjKp60.Items.RemoveAt(i);
				ZGjvkjKp60.Items.Insert(i - 1, item);
				ZGjvkjKp60.Focus();
				ZGjvkjKp60.Items[i].Selected = false;
				ay(ZGjvkjKp60.Items[i - 1], true);
				ZGjvkjKp60.Items[i - 1].Selected = true;
				ZGjvkjKp60.Items[i - 1].EnsureVisible();
			}
			ZGjvkjKp60.EndUpdate();
		}

		///<see cref="Main.btnDown_ClickImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void btnDown_ClickImpl(object sender, EventArgs e)
		{
			int count, i;
			ListViewItem item;
			
			ZGjvkjKp60.BeginUpdate();
			count = ap(ZGjvkjKp60).Count;
			if (count != 0 && ap(ZGjvkjKp60)[count - 1] > ZGjvkjKp60.Items.Count - 2)
			{
				ZGjvkjKp60.EndUpdate();
				ZGjvkjKp60.Focus();
				return;
			}

			for (i = count - 1; i >= 0; i--)
			{
				int index = ap(ZGjvkjKp60)[i];
				item = ZGjvkjKp60.Items[index];
				ZGjvkjKp60.Items.RemoveAt(index);
				ZGjvkjKp60.Items.Insert(index + 1, item);
				ZGjvkjKp60.Focus();
				ZGjvkjKp60.Items[index].Selected = false;
				ay(ZGjvkjKp60.Items[index + 1], true);
				ZGjvkjKp60.Items[index + 1].Selected = true;
				ZGjvkjKp60.Items[index + 1].EnsureVisible();
			}
			ZGjvkjKp60.EndUpdate();
		}
		
		///<see cref="Main.formMain_LoadImpl"/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void formMain_LoadImpl(object sender, EventArgs e)
		{		
		}
	}	
}
