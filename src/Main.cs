/*
 * Part of the main form that fills the category combo box from the presets, loads the preset file
 * and applies culture and theme changes to the layout. Preset loading copies the shipped file into
 * the roaming folder when no copy exists there. If that copy fails to parse, it moves the file
 * aside once and tries again. Culture, theme and cancel changes update the form first and then
 * send a matching action to the app extender.
 */
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;
using System;
using System.IO;
using System.Windows.Forms;

namespace FreeVideoToApp
{
  public sealed partial class Main : DvsMain
  {
    private void FillCategories()
    {
      string localizedName;
      // classicTheme is true only when IsThemeActive returns zero.
      classicTheme = NativeMethods.IsThemeActive() == 0;
      // The DropDown handler is detached while the items are rebuilt and attached again
      // afterwards, so WidenCategoryDropDown does not run against a half-filled list.
      cmbFormat.DropDown -= new EventHandler(WidenCategoryDropDown);
      cmbFormat.Items.Clear();
      foreach (string category in presets.Categories)
      {
        localizedName = categoryResources.GetString(category);
        // When the resource lookup yields null or empty, the raw category key is shown instead, so
        // every category still gets an entry.
        cmbFormat.Items.Add(string.IsNullOrEmpty(localizedName) ? category : localizedName);
      }
      cmbFormat.DropDown += new EventHandler(WidenCategoryDropDown);
      CategoryComboBoxSelectCategory();
    }

    private void UpdateThemeLayout(bool adjust)
    {
      string themeValue = null;
      if (adjust)
        this.layoutAdjuster.Adjust(this.themeLoader.IsBorderless, adjust);
      if (this.themeLoader.Loaded)
        themeValue = this.themeLoader.GetProperty(StringTable.Get(1802));
      // The title is shown when no theme is loaded, when the property is empty, or when its value
      // is not a false value; the info label always follows the title.
      this.lblTitle.Visible = string.IsNullOrEmpty(themeValue) || !FormattingFunctions.IsFalseValue(themeValue);
      this.lblInfo.Visible = this.lblTitle.Visible;
      // When adjust is false, only the label visibility changes and the layout adjuster is not
      // touched.
      if (adjust)
        this.layoutAdjuster.AdjustOnDpiChange();
    }

    protected override bool LoadPresets()
    {
      this.presets = new PresetCollection();
      string resFileName = this.GetProfileXmlFileName();
      string profilesFileName = this.appRoamingPath + resFileName;
      string appProfilesFileName = this.propman[Defs.PN.AppPath.ToString()] + resFileName;
      string text;
      // An existing roaming file is never overwritten. If the copy fails, the error is logged and
      // false is returned without loading anything.
      if (!File.Exists(profilesFileName))
      {
        try
        {
          File.Copy(appProfilesFileName, profilesFileName);
        }
        catch
        {
          if (Main.Log.IsErrorEnabled)
            Main.Log.Error(StringTable.Get(1856) + appProfilesFileName + StringTable.Get(1900) + profilesFileName + StringTable.Get(1908));
          return false;
        }
      }
      try
      {
        this.presets.Load(profilesFileName);
      }
      catch (Exception)
      {
        // The flag allows a single recovery per instance. On the first failure the file is moved
        // to a new indexed name in the same folder and LoadPresets runs again. That call finds no
        // file, copies the shipped one and loads it. Any later failure returns false.
        if (!this.brokenPresetsRenamed)
        {
          this.brokenPresetsRenamed = true;
          text = Path.GetDirectoryName(profilesFileName) + StringTable.Get(1914) + Path.GetFileNameWithoutExtension(profilesFileName) + StringTable.Get(1920) + Path.GetExtension(profilesFileName);
          text = FileUtils.AppendIndexToFileName(text);
          File.Move(profilesFileName, text);
          return this.LoadPresets();
        }
        return false;
      }
      return true;
    }

    private void UpdateButtonsState()
    {
      this.btnTool2.Enabled = this.fileList.SelectedIndices.Count > 0;
      // With DummyExtender, the action button mirrors btnTool2 and is enabled whenever something
      // is selected. Otherwise the extender decides through CheckButtonsState.
      if (this.appExtender is DummyExtender)
      {
        this.btnAction2.Enabled = this.btnTool2.Enabled;
      }
      else
      {
        if (Main.Log.IsTraceEnabled)
          Main.Log.Trace(StringTable.Get(1952));
        this.appExtender.DoAction(Defs.ACT.CheckButtonsState, null, null, null);
      }
      this.btnTool3.Enabled = this.fileList.Items.Count > 0;
      this.btnTool5.Enabled = this.fileList.Items.Count > 1 && this.fileList.SelectedItems.Count == 1;
      this.btnTool4.Enabled = this.btnTool5.Enabled;
      // btnTool5 ends up enabled only when there is a selection, more than one item, and no
      // selected index is the last one. For example, with 3 items and index 2 selected it is
      // disabled. btnTool4 below follows the same rule against index 0.
      this.btnTool5.Enabled = this.fileList.SelectedIndices.Count != 0 && this.fileList.Items.Count > 1;
      foreach (int index in this.fileList.SelectedIndices)
      {
        if (index == this.fileList.Items.Count - 1)
          this.btnTool5.Enabled = false;
      }
      this.btnTool4.Enabled = this.fileList.SelectedIndices.Count != 0 && this.fileList.Items.Count > 1;
      foreach (int index in this.fileList.SelectedIndices)
      {
        if (index == 0)
          this.btnTool4.Enabled = false;
      }
    }

    private string GetOutputFolder()
    {
      // Falls back to the personal profile folder when there is no provider or it holds no last
      // output folder.
      if (this.GetProvider() == null || string.IsNullOrEmpty(this.GetProvider().GetString(Defs.PN.LastOutputFolder)))
        return this.appPersonalProfileDir;
      return this.GetProvider().GetString(Defs.PN.LastOutputFolder) + (this.txtOutputDir.Text.EndsWith(StringTable.Get(2024)) ? "" : StringTable.Get(2030));
    }

    private void ApplyCulture(string culture)
    {
      if (Main.Log.IsTraceEnabled)
        Main.Log.Trace(StringTable.Get(2036) + culture);
      // The current culture is written before the new one is applied to all forms, and the
      // extender is told only after both steps.
      this.locMgr.WriteCurrentCulture();
      this.locMgr.ApplyCultureForAll(culture);
      if (Main.Log.IsTraceEnabled)
        Main.Log.Trace(StringTable.Get(2102));
      this.appExtender.DoAction(Defs.ACT.OnFinalCultureChanged, this, null, null);
    }

    private void ApplyTheme(string theme)
    {
      if (Main.Log.IsTraceEnabled)
        Main.Log.Trace(StringTable.Get(2182) + theme);
      this.themeLoader.Load(theme);
      // Adjust runs here only when the adjuster is initialized, while UpdateThemeLayout(true)
      // below calls it again either way.
      if (this.layoutAdjuster.Initialized)
        this.layoutAdjuster.Adjust(this.themeLoader.IsBorderless, true);
      this.SetTheme(true);
      this.UpdateThemeLayout(true);
      if (Main.Log.IsTraceEnabled)
        Main.Log.Trace(StringTable.Get(2254));
      this.appExtender.DoAction(Defs.ACT.OnAppThemeChanged, this, this.themeLoader, null);
    }

    private void OnCheckForUpdatesClick(object sender, EventArgs e)
    {
      this.CheckForUpdates(false);
    }

    private void CancelProcessing()
    {
      // The converter is cancelled before the extender is notified.
      this.GetConverter().Cancel();
      if (Main.Log.IsTraceEnabled)
        Main.Log.Trace(StringTable.Get(2326));
      this.appExtender.DoAction(Defs.ACT.OnProcessingCancelled, this, null, null);
    }

    protected override bool CheckForPrerequisites()
    {
      // A missing converter surfaces as ModuleMissingException rather than false, so this method
      // only ever returns true.
      if (!VideoFunctions.CheckForAVConverter())
        throw new ModuleMissingException(StringTable.Get(2406));
      return true;
    }

    public override void BeforeSetCulture()
    {
      // Pairs with AfterSetCulture, which shows the relocated controls and resumes layout, so the
      // two must run together around a culture switch.
      this.SuspendLayout();
      foreach (Control control in this.GetRelocatedControls())
        control.Visible = false;
    }

    public override void AfterSetCulture()
    {
      foreach (Control control in this.GetRelocatedControls())
        control.Visible = true;
      this.ResumeLayout();
    }

    public override void SetCulture(string culture)
    {
      if (Main.Log.IsTraceEnabled)
        Main.Log.Trace(StringTable.Get(2432) + culture);
      this.Text = GetAppTitleWithVersion();
      if (this.layoutAdjuster.Initialized)
        this.layoutAdjuster.SetSingleCategoryMode(this.presets.Categories.Count == 1 && this.presets.Categories[0] == StringTable.Get(2470));
      this.GetProgressForm().SetCaptionBase(Application.ProductName, true);
      this.cmbFormat.DropDown -= new EventHandler(WidenCategoryDropDown);
      this.CategoryComboBoxSelectCategory();
      this.cmbFormat.DropDown += new EventHandler(WidenCategoryDropDown);
      if (this.layoutAdjuster.Initialized)
      {
        this.layoutAdjuster.Adjust(this.themeLoader.IsBorderless);
        this.layoutAdjuster.AdjustOnDpiChange();
      }
      if (Main.Log.IsTraceEnabled)
        Main.Log.Trace(StringTable.Get(2476));
      this.appExtender.DoAction(Defs.ACT.OnCultureChanged, this, this.hasShown, null);
      // Calling the selection handler again refreshes the selection-dependent UI for the new
      // culture, but only when the list has items.
      if (this.fileList.Items.Count > 0)
        this.FileList_SelectedIndexChanged(this.fileList, new EventArgs());
    }
  }
}
