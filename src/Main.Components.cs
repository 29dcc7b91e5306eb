/*
 * Builds the main window's helper objects only when first needed: the conversion engine, the
 * progress, options, tags and name forms, and the tags writer, each kept in a field and reused on
 * later calls. The converter getter connects the converter's progress, per-item, next-item and
 * completion events to this window. It also hooks the progress form's Shown event so the converter
 * is told when it may start sending notifications. The converter's handlers move onto the UI
 * thread and update the progress dialog, and each finished item is reported to the app extender.
 * On closing, the window saves extender state and the selected format and profile indexes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Resources;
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
		protected override void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (Log.IsTraceEnabled)
				Log.Trace("****************INTERRUPTING CONVERSION!!!");

			// The extender saves its state first. The output directory check is then run by
			// calling the text box's own handler directly, with a new empty EventArgs.
			appExtender.DoAction (Defs.ACT.SaveState, null, null, null);
			CheckOutputName(txtOutputDir, new EventArgs());

			// Both indexes are saved only when a provider exists; otherwise the selection is not
			// kept.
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
		private IList<Control> GetRelocatedControls()
		{
			//Variable to track if we should allow it to operate its functionality
			//where it repositions the various controls programmatically
			bool relocateControls = true;

			//See if the setting in the application options exists
			object val = appExtender.Get(Defs.PN.IsRelocatingControlsEnabled);

			//if it does see what the value is
			if (val != null)
				relocateControls = (bool)val;

			//if the feature is not enabled simply return an empty list
			if (!relocateControls)
			{
				//This means the controls will not be moved
				return new List<Control>();
			}

			//if it has not been instantiated, create the controls
			//to relocate if they do not exist
			if (this.relocatedControls == null)
			{
				// The list is built once and cached. Controls the extender adds after the first
				// call are not picked up. When the feature is turned off, a new empty list is
				// returned instead and nothing is cached.
				this.relocatedControls = new List<Control>();
				this.relocatedControls.Add(this.txtOutputDir);
				this.relocatedControls.Add(this.btnSelect);
				if (this.appExtender != null)
				{
					//See if any new controls have been added
					IList<Control> addedControls = this.appExtender.Get(Defs.PN.RelocatedControls.ToString()) as IList<Control>;
					// If the extender has no value, or a value that is not an IList<Control>, only
					// the output box and select button are moved.
					if (addedControls != null)
					{
						//add them to the list of controls
						foreach (Control control in addedControls)
						{
							this.relocatedControls.Add(control);
						}
					}
				}
			}

			return this.relocatedControls;
		}

		private IAVConverter GetConverter()
		{
			// The check comes before the converter is created, so a missing temp folder throws
			// without making or wiring a converter.
			if (!this.tempFolderExists)
				throw new InitException("Cannot initialize conversion processor: you must use tempPath in TEMP folder");

			if (this.converter == null)
			{
				// The event handlers are attached only when the converter is created, so repeated
				// calls do not subscribe them twice.
				this.converter = new DVDVideoSoft.AVConverter.AVConverter(Log);
				// The tags writer can be null when its Init did not succeed. The second argument
				// is passed only when isActivated is set.
				this.converter.Init (GetTagsWriter(), isActivated ? this.eWRvQyh8Dd : null, false);
				this.converter.ProgressChanged += this.converter_ProgressChanged;
				this.converter.Complete += this.ProcessVideoConvertFinished;
				this.converter.ItemProcessed += this.converter_ItemProcessed;
				this.converter.ProceedToNextItem += this.OnStartProcessingItem;
				// Building this hook creates the progress form if it does not exist yet.
				AddShownHandler(GetProgressForm(), new EventHandler(this.converter.ClientIsReadyToReceiveNotifications));
			}

			// The temp path is set on every call, including for the cached converter, so the next
			// conversion uses the current temp folder.
			this.converter.SetTempPath(GetTempFolder());
			return this.converter;
		}
 
		/// <summary>
		/// Creates the progress form on first use.
		/// </summary>
		/// <returns></returns>
		private FormProgress GetProgressForm()
		{
			if (this.progressForm == null)
			{
				// The Stop button on the progress form calls CancelProcessing. The form is
				// registered for localization only once.
				this.progressForm = new FormProgress(new FormProgress.StopProgressHandler(this.CancelProcessing), this);
				this.progressForm.ShowProgressInCaption = false;
				this.progressForm.Icon = this.Icon;
				this.locMgr.Add(this.progressForm);
			}
			return this.progressForm;
		}

		private IMediaTagsWriter GetTagsWriter()
		{
			if (this.tagsWriter == null)
			{
				this.tagsWriter = new MediaTagsWriter();
				this.tagsWriter.Init (this.eWRvQyh8Dd);
			}
			// A writer that did not initialize stays in the field, so Init is not retried on later
			// calls and each call returns null.
			if (this.tagsWriter == null || !this.tagsWriter.Initialized)
			{
				return null;
			}
			return this.tagsWriter;
		}

		private IPresetEditor GetPresetEditor()
		{
			// There is no cache check here. Each call fetches the editor again, adds another
			// theme-change handler and localization entry, and replaces presetEditorProps and
			// presetToolTip.
			this.presetEditor = this.propman.GetCodeObject(PresetEditor_PN) as IPresetEditor;
			if (this.presetEditor != null)
			{
				this.systemThemeChangedEvent += ((this.presetEditor) as ILocalizable).OnSystemThemeChanged;
				this.locMgr.Add ((ILocalizable)this.presetEditor);
				((Form)this.presetEditor).Icon = this.Icon;
			}
			// These two objects are created even when no editor is returned.
			this.presetEditorProps = new PropsProvider (new RegistryPropsReader(this.appRegKey));
			this.presetToolTip = new ToolTip (this.components);
			return this.presetEditor;
		}

		private OptionsForm GetOptionsForm()
		{
			if (this.optionsForm == null)
			{
				this.optionsForm = new OptionsForm(this);
				this.optionsForm.Icon = this.Icon;
				this.optionsForm.CultureChanged += this.ApplyCulture;
				this.optionsForm.AppThemeChanged += this.ApplyTheme;
				this.optionsForm.CheckUpdatesClicked += this.OnCheckForUpdatesClick;

				DvsMain.Log.Trace(" Executing AppExtender.ModifyOptionsForm");
				// The extender may change the form after its events are wired and before it is
				// registered for localization.
				appExtender.DoAction (Defs.ACT.ModifyOptionsForm, this.optionsForm, null, null);

				this.locMgr.Add(this.optionsForm);
			}
			return this.optionsForm;
		}

		/// <summary>
		/// True when none of the listed items has an output format that takes tags.
		/// </summary>
		private bool NoTaggableOutput
		{
			get
			{
				// The result is an OR over all items. For an empty list it stays false, so the
				// property returns true. With two items where only one output can take tags, it
				// returns false.
				bool taggable = false;
				foreach (ListViewItem item in this.fileList.Items)
				{
					// Each item's Tag must hold a ConversionItem.
					taggable |= VD.IsTaggableFormat((item.Tag as ConversionItem).OutFileName);
				}
				return !taggable;
			}
		}

		private TagsForm GetTagsForm()
		{
			if (this.tagsForm == null)
			{
				this.tagsForm = new TagsForm();
				this.tagsForm.Icon = this.Icon;
				this.locMgr.Add(this.tagsForm);
				// tagsProps is created only together with the first form.
				this.tagsProps = new PropsProvider (new RegistryPropsReader(this.appRegKey));
			}
			return this.tagsForm;
		}

		private NameFormatForm GetNameForm()
		{
			if (this.nameForm == null)
			{
				this.nameForm = new NameFormatForm(GetString(StringResources.TM.ComposeName_Caption), this.appRegKey, false);
				this.nameForm.Icon = this.Icon;
				this.locMgr.Add(this.nameForm);
			}
			return this.nameForm;
		}

		public override void OnSystemThemeChanged(bool visualStylesEnabled)
		{
				// UpdateThemeLayout runs both before and after SetTheme. The layout adjuster runs
				// only once it has been initialized.
				base.OnSystemThemeChanged(visualStylesEnabled);
				this.cmbProfile.AdjustTheme();
				this.UpdateThemeLayout(true);
                this.classicTheme = !this.visualStylesEnabled;
                
                if (this.layoutAdjuster.Initialized)
                {
                    this.layoutAdjuster.Adjust (themeLoader.IsBorderless, true);
                }
                this.SetTheme (false);
                this.UpdateThemeLayout(true);
		}
		#endregion
		
		#region Event Handling Methods

		/// <summary>
		/// Occurs when a converter updates its state. (converter_ProgressChanged)
		/// </summary>
		private void converter_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressState state = e.UserState as ProgressState;
			// The converter raises this event from another thread. Invoke reruns the handler on
			// the UI thread and waits for it, then this call returns.
			if (InvokeRequired)
			{
				Invoke(new EventHandler<ProgressChangedEventArgs>(this.converter_ProgressChanged), new object[] { sender, e });
				return;
			}

			// The main display shows total progress, or item progress when the list holds exactly
			// one file. For example, with three files an item value of 40 is not shown there, but
			// with one file it is.
			if (state.IsTotal || this.fileList.Items.Count == 1)
			{
				DisplayProgress((float)state.Value);
			}

			if (state.IsTotal)
			{
				this.progressDlg.SetTotalProgress((int)state.Value);
			}
			else
			{
				this.progressDlg.SetProgress((int)state.Value);
			}

			// At 100 percent the dialog is repainted at once.
			if (e.ProgressPercentage == 100)
			{
				this.progressDlg.Update();
			}
		}

		/// <summary>
		/// Occurs when a converter updates its state. (converter_ItemProcessed)
		/// </summary>
		private void converter_ItemProcessed(object sender, ItemProcessedEventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new EventHandler<ItemProcessedEventArgs>(this.converter_ItemProcessed), new object[] { sender, e });
				return;
			}

			if (DvsMain.Log.IsTraceEnabled)
				DvsMain.Log.Trace("converter_ItemProcessed");

			// The extender is told about each item before any error is shown. The last argument is
			// true when the item's State carries a BasicErrorInfo.
			appExtender.DoAction (Defs.ACT.OnItemComplete, null, this.conversionItems[e.Index], e.State as BasicErrorInfo != null);

			BasicErrorInfo basicErrorInfo = e.State as BasicErrorInfo;
			if (basicErrorInfo != null)
			{
				// The last two lines of the dialog are removed. They are replaced by the file name
				// in the error color and a new in-progress line, for example "clip.avi (invalid
				// preset)".
				this.progressDlg.RemoveLastProcessString();
				this.progressDlg.RemoveLastProcessString();

				StringBuilder stringBuilder = new StringBuilder(this.conversionItems[e.Index].FileName);
				MediaConvertionException ex = basicErrorInfo.Exc as MediaConvertionException;
				if (ex != null)
				{
					VD.DVSConverterError error = (VD.DVSConverterError)ex.Code;
					if (error == VD.DVSConverterError.INVALID_PRESET)
					{
						stringBuilder.AppendFormat(" ({0})", "invalid preset");
					}
				}

				this.progressDlg.AddProcessString(new ProcessingString(stringBuilder.ToString(), this.progressDlg.GetColor(ProgressColorKind.Error)));
				this.progressDlg.AddProcessString(new ProcessingString(ProcessingString.StringKind.InProgress));
			}

			// This trace runs for every processed item, whether it failed or not.
			if (DvsMain.Log.IsTraceEnabled)
				DvsMain.Log.Trace("SkippedMsg");
		}
		#endregion
		
	}
}
