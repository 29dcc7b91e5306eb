using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

using VD = DVDVideoSoft.Utils.VideoDefs;

namespace FreeVideoToApp
{
	public sealed partial class Main : DvsMain
	{
		#region Events

		/// <summary>
		/// OnFormClosing event.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (Log.IsTraceEnabled)
				Log.Trace("****************INTERRUPTING CONVERSION!!!");

			Qx3vAG71o8.DoAction (Defs.ACT.SaveState, null, null, null);
			CheckOutputName(txtOutputDir, new EventArgs());

			if (GetProvider() != null)
			{
				//Save last cat index...
				GetProvider().Set(Defs.PN.LastCategoryIndex, cmbFormat.SelectedIndex); 
				
				//Save last preset index...
				GetProvider().Set(Defs.PN.LastPresetIndex, cmbProfile.SelectedIndex); 
			}
				
			showOfferScreen = false;
			base.OnFormClosing(sender, e);
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Returns the controls that are repositioned programmatically.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IList<Control> GetRelocatedControls()
		{
			//Variable to track if we should allow it to operate its functionality
			//where it repositions the various controls programmatically
			bool RelocateControls = true;

			//See if the setting in the application options exists
			object val = Qx3vAG71o8.Get(Defs.PN.IsRelocatingControlsEnabled);

			//if it does see what the value is
			if (val != null)
				RelocateControls = (bool)val;

			//if the feature is not enabled simply return an empty list
			if (!RelocateControls)
			{
				//This means the controls will not be moved
				return new List<Control>();
			}

			//if it has not been instantiated, create the controls
			//to relocate if they do not exist
			if (this.rWlvPvvuCD == null)
			{
				this.rWlvPvvuCD = new List<Control>();
				this.rWlvPvvuCD.Add(this.txtOutputDir);
				this.rWlvPvvuCD.Add(this.btnSelect);
				if (this.Qx3vAG71o8 != null)
				{
					//See if any new controls have been added
					IList<Control> addedControls = this.Qx3vAG71o8.Get(Defs.PN.RelocatedControls.ToString()) as IList<Control>;
					if (addedControls != null)
					{
						//add them to the list of controls
						foreach (Control con in addedControls)
						{
							this.rWlvPvvuCD.Add(con);
						}
					}
				}
			}

			return this.rWlvPvvuCD;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IAVConverter GetConverter()
		{
			if (!this.e9lvjwdiNV)
				throw new InitException("Cannot initialize conversion processor: you must use tempPath in TEMP folder");

			if (this.vSoviqKOxw == null)
			{
				this.vSoviqKOxw = new DVDVideoSoft.AVConverter.AVConverter(Log);
				this.vSoviqKOxw.Init (GetTagsWriter(), isActivated ? this.eWRvQyh8Dd : null, false);
				this.vSoviqKOxw.ProgressChanged += this.converter_ProgressChanged;
				this.vSoviqKOxw.Complete += this.ProcessVideoConvertFinished;
				this.vSoviqKOxw.ItemProcessed += this.converter_ItemProcessed;
				this.vSoviqKOxw.ProceedToNextItem += this.OnStartProcessingItem;
				AddShownHandler(GetProgressForm(), new EventHandler(this.vSoviqKOxw.ClientIsReadyToReceiveNotifications));
			}

			this.vSoviqKOxw.SetTempPath(Pv7XhCW8R());
			return this.vSoviqKOxw;
		}
 
		/// <summary>
		/// Creates the progress form on first use.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private FormProgress GetProgressForm()
		{
			if (this.dAWvYRm8eY == null)
			{
				this.dAWvYRm8eY = new FormProgress(new FormProgress.StopProgressHandler(this.CancelProcessing), this);
				this.dAWvYRm8eY.ShowProgressInCaption = false;
				c1Nr5ActFCFjcVmvVq(this.dAWvYRm8eY, ptbwwsOIoUG28GdGar(this));
				this.locMgr.Add(this.dAWvYRm8eY);
			}
			return this.dAWvYRm8eY;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IMediaTagsWriter GetTagsWriter()
		{
			if (this.JQPv59uBT8 == null)
			{
				this.JQPv59uBT8 = new MediaTagsWriter();
				this.JQPv59uBT8.Init (this.eWRvQyh8Dd);
			}
			if (this.JQPv59uBT8 == null || !this.JQPv59uBT8.Initialized)
			{
				return null;
			}
			return this.JQPv59uBT8;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IPresetEditor GetPresetEditor()
		{
			this.AUTvLOyYFW = this.propman.GetCodeObject(PresetEditor_PN) as IPresetEditor;
			if (this.AUTvLOyYFW != null)
			{
				this.systemThemeChangedEvent += ((this.AUTvLOyYFW) as ILocalizable).OnSystemThemeChanged;
				this.locMgr.Add ((ILocalizable)this.AUTvLOyYFW);
				eEvWaEdFSb7gNVsvfe(this.AUTvLOyYFW, ptbwwsOIoUG28GdGar(this));
			}
			this.q = new PropsProvider (new RegistryPropsReader(this.appRegKey));
			this.CTSvKjhIye = new ToolTip (this.components);
			return this.AUTvLOyYFW;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private OptionsForm GetOptionsForm()
		{
			if (this.LT6v8moQNB == null)
			{
				this.LT6v8moQNB = new OptionsForm(this);
				c1Nr5ActFCFjcVmvVq(this.LT6v8moQNB, ptbwwsOIoUG28GdGar(this));
				this.LT6v8moQNB.CultureChanged += this.ApplyCulture;
				this.LT6v8moQNB.AppThemeChanged += this.ApplyTheme;
				this.LT6v8moQNB.CheckUpdatesClicked += this.OnCheckForUpdatesClick;

				DvsMain.Log.Trace(" Executing Qx.modify");
				Qx3vAG71o8.DoAction (Defs.ACT.ModifyOptionsForm, this.LT6v8moQNB, null, null);

				this.locMgr.Add(this.LT6v8moQNB);
			}
			return this.LT6v8moQNB;
		}

		/// <summary>
		/// True when none of the listed items has an output format that takes tags.
		/// </summary>
		private bool NoTaggableOutput
		{
			get
			{
				bool taggable = false;
				foreach (ListViewItem item in this.fileList.Items)
				{
					taggable |= VD.IsTaggableFormat((item.Tag as ConversionItem).OutFileName);
				}
				return !taggable;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private TagsForm GetTagsForm()
		{
			if (this.n == null)
			{
				this.n = new TagsForm();
				c1Nr5ActFCFjcVmvVq(this.n, ptbwwsOIoUG28GdGar(this));
				this.locMgr.Add(this.n);
				this.WSkvnsSOoj = new PropsProvider (new RegistryPropsReader(this.appRegKey));
			}
			return this.n;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private NameFormatForm GetNameForm()
		{
			if (this.nB9vVxEskO == null)
			{
				this.nB9vVxEskO = new NameFormatForm(GetString(StringResources.TM.ComposeName_Caption), this.appRegKey, false);
				c1Nr5ActFCFjcVmvVq(this.nB9vVxEskO, ptbwwsOIoUG28GdGar(this));
				this.locMgr.Add(this.nB9vVxEskO);
			}
			return this.nB9vVxEskO;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnSystemThemeChanged(bool visualStylesEnabled)
		{
				base.OnSystemThemeChanged(visualStylesEnabled);
				this.cmbProfile.AdjustTheme();
				this.UpdateThemeLayout(true);
                this.EOZvlhxy13 = !this.visualStylesEnabled;
                
                if (this.r.Initialized)
                {
                    this.r.Adjust (themeLoader.IsBorderless, true);
                }
                this.SetTheme (false);
                this.UpdateThemeLayout(true);
		}
		#endregion
		
		#region Event Handling Methods

		/// <summary>
		/// Occurs when a converter updates its state. (converter_ProgressChanged)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void converter_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressState state = e.UserState as ProgressState;
			if (InvokeRequired)
			{
				Invoke(new EventHandler<ProgressChangedEventArgs>(this.converter_ProgressChanged), new object[] { sender, e });
				return;
			}

			if (state.IsTotal || LayoutAdjuster.GetItemCount(LayoutAdjuster.GetItems(this.fileList)) == 1)
			{
				DisplayProgress((float)state.Value);
			}

			if (state.IsTotal)
			{
				this.dcivFAVUYP.SetTotalProgress((int)state.Value);
			}
			else
			{
				this.dcivFAVUYP.SetProgress((int)state.Value);
			}

			if (e.ProgressPercentage == 100)
			{
				SNpTRHEcJUwvZeEcUw(this.dcivFAVUYP);
			}
		}

		/// <summary>
		/// Occurs when a converter updates its state. (converter_ItemProcessed)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void converter_ItemProcessed(object sender, ItemProcessedEventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new EventHandler<ItemProcessedEventArgs>(this.converter_ItemProcessed), new object[] { sender, e });
				return;
			}

			if (DvsMain.Log.IsTraceEnabled)
				DvsMain.Log.Trace("converter_ItemProcessed");

			Qx3vAG71o8.DoAction (Defs.ACT.OnItemComplete, null, this.dCOv3pJxvm[e.Index], e.State as BasicErrorInfo != null);

			BasicErrorInfo basicErrorInfo = e.State as BasicErrorInfo;
			if (basicErrorInfo != null)
			{
				this.dcivFAVUYP.RemoveLastProcessString();
				this.dcivFAVUYP.RemoveLastProcessString();

				StringBuilder stringBuilder = new StringBuilder(this.dCOv3pJxvm[e.Index].FileName);
				MediaConvertionException ex = basicErrorInfo.Exc as MediaConvertionException;
				if (ex != null)
				{
					VD.DVSConverterError dVSConverterError = (VD.DVSConverterError)ex.Code;
					if (dVSConverterError == VD.DVSConverterError.INVALID_PRESET)
					{
						mC3AkVIY4lLa5c2gqV(stringBuilder, " ({0})", "invalid preset");
					}
				}

				this.dcivFAVUYP.AddProcessString(new ProcessingString(stringBuilder.ToString(), this.dcivFAVUYP.GetColor(ProgressColorKind.Error)));
				this.dcivFAVUYP.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress));
			}

			if (DvsMain.Log.IsTraceEnabled)
				DvsMain.Log.Trace("SkippedMsg");
		}
		#endregion
		
	}
}
