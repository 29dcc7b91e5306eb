/*
 * Sets up the main window's fields, appends localized context-menu entries, and routes designer
 * events to the class's list, conversion and settings methods; it also keeps small text, selection
 * and timer helpers. The constructor builds the controls and then adds menu entries. OnMainLoad
 * runs later: it fills the categories, restores the output folder from settings, binds the layout
 * adjuster and attaches idle, selection and leave handlers. Most designer handlers only forward to
 * another method of the class, so the behaviour lives in those targets. timer2 acts as a one-shot
 * delay before the list selection is read again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AVConverter;
using DVDVideoSoft.Controls;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.PresetEditor;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

namespace FreeVideoToApp
{
  /// <summary>
  /// The window's fields, constructor, designer handlers and small helpers.
  /// </summary>
  public sealed partial class Main : DvsMain
  {
    private const string PresetEditor_PN = "PresetEditor";
    private const string iTunesPlaylistEnabled_PN = "iTunesPlaylistEnabled";
    private const string App_TagsEditingEnabled_EN = "TagsEditingEnabled";

    #region Designer fields
    private IContainer components;
    private FolderBrowserDialog folderBrowserDialog;
    private OpenFileDialog openFilesDialog;
    private ContextMenuStrip contextMenu;
    private ToolStripMenuItem menuConvert, menuHelpContents, menuHelpAbout, menuBrowseOutDir, menuInputOpenDir, menuOption1;
    private ToolStripMenuItem menuEdit, menuInputOpenFile, menuOption2, menuTopMost, menuQuit;
    private ToolStripSeparator menuSeparator1, menuSeparator2, menuSeparator3, menuSeparator4, menuSeparator5;
    private SaveFileDialog saveFileDialog;
    private OpenFileDialog openFileDialog;
    private Timer timer1, timer2;
    private ToolTip toolTip;
    private Button btnTool1, btnTool2, btnTool3, btnTool4, btnTool5, btnSelect, btnAbout, btnConvert, btnAction1, btnOpenDir, btnAction2;
    private Label lblTitle, lblPreset, lblOutputDir, lblInfo;
    private DoubleCombo cmbProfile;
    private ComboBox cmbFormat;
    private SkinListView fileList;
    private ColumnHeader columnHeader1, columnHeader2;
    private TextBox txtOutputDir;
    #endregion

    /// <summary>
    /// It is bound to this window only in OnMainLoad through Init(this). RefreshList also goes
    /// through it to size the list column.
    /// </summary>
    private readonly LayoutAdjuster layoutAdjuster = new LayoutAdjuster();
    private readonly MediaPlayer player = new MediaPlayer();
    private readonly IMediaTagsReader tagsReader = new DVDVideoSoft.AVConverter.MediaTagsReader();
    private IAppExtender appExtender;
    private PresetCollection presets;
    private ResourceManager categoryResources;
    private PropsProvider presetEditorProps, tagsProps;
    private IList<Control> relocatedControls;
    private DVDVideoSoft.AVConverter.AVConverter converter;
    private FormProgress progressForm, progressDlg;
    private MediaTagsWriter tagsWriter;
    private IPresetEditor presetEditor;
    private ToolTip presetToolTip;
    private OptionsForm optionsForm;
    private TagsForm tagsForm;
    private NameFormatForm nameForm;
    private IList<ConversionItem> conversionItems;
    private ToolStripMenuItem menuRefresh, menuSelectAll, menuEditTags, menuExportList, menuDvdVideoConverter, menuAudioTrack;
    private bool tempFolderExists, closeWhenComplete, brokenPresetsRenamed, classicTheme;
    private bool? iTunesPresent;
    private string eWRvQyh8Dd;
    /// <summary>
    /// lastSelectedIndex starts at -1, a value no ListView item index takes.
    /// </summary>
    private int lastSelectedIndex = -1, timerElapsed, timerLimit;

    public Main()
    {
      // InitializeComponent must run first. AddContextMenuItem adds to contextMenu, a designer
      // field that is still null before this call.
      InitializeComponent();
      categoryResources = new ResourceManager(typeof(Main));
      appExtender = new DummyExtender();
      // The check runs once, at construction, against the system temp path. A folder that appears
      // or vanishes later does not change the flag.
      tempFolderExists = Directory.Exists(GetTempFolder());
      // Each call appends to the end of the designer's menu items, so the entries appear in this
      // order. Only the entries the class uses again are kept in fields.
      menuRefresh = AddContextMenuItem("Refresh", RefreshMenuItem_Click);
      menuSelectAll = AddContextMenuItem("Select all", SelectAllMenuItem_Click);
      menuEditTags = AddContextMenuItem("Edit tags...", EditItemsMenuItem_Click);
      menuAudioTrack = AddContextMenuItem("Audio track", NoOp_Click);
      menuExportList = AddContextMenuItem("Export list...", OnMenuExportClickedImpl);
      AddContextMenuItem("Import list...", OnMenuImportClickedImpl);
      AddContextMenuItem("Output file names...", OutputNamesMenuItem_Click);
      menuDvdVideoConverter = AddContextMenuItem("Free DVD Video Converter", DvdVideoConverterMenuItem_Click);
      AddContextMenuItem("Restart", RestartMenuItem_Click);
    }

    /// <summary>
    /// The caption goes through Utils.GetLocalizedString, which returns the resource translation
    /// or, when there is none, the text itself. For example, "Refresh" with no resource entry shows
    /// as "Refresh". The handler is attached when the item is created.
    /// </summary>
    private ToolStripMenuItem AddContextMenuItem(string text, EventHandler handler)
    {
      ToolStripMenuItem item = new ToolStripMenuItem(Utils.GetLocalizedString(text), null, handler);
      contextMenu.Items.Add(item);
      return item;
    }

    #region Designer handlers
    private void OnMainLoad(object sender, EventArgs e)
    {
      formMain_LoadImpl(sender, e);
      FillCategories();
      CreateHoverButtonImages();
      // A null or empty setting is replaced by the personal profile folder and written into the
      // provider. The text box is filled from the provider after this step, so it shows either the
      // stored folder or that default.
      if (string.IsNullOrEmpty(GetProvider().GetString(Defs.PN.LastOutputFolder)))
        GetProvider().Set(Defs.PN.LastOutputFolder, appPersonalProfileDir);
      txtOutputDir.Text = GetProvider().GetString(Defs.PN.LastOutputFolder);
      // Init must run here, before any RefreshList call reaches the adjuster.
      layoutAdjuster.Init(this);
      // Application.Idle is a static event: this handler runs each time the message queue empties,
      // for as long as it stays attached.
      Application.Idle += new EventHandler(OnApplicationIdleImpl);
      AddSelectedIndexChangedHandler(fileList, new EventHandler(FileList_SelectedIndexChanged));
      // The output folder is checked each time the text box loses focus.
      AddLeaveHandler(txtOutputDir, new EventHandler(CheckOutputName));
    }

    private void OnMainShown(object sender, EventArgs e)
    {
      // The list selection is read once the window is first shown.
      UpdateSelectedIndex();
    }

    private void OnMainActivated(object sender, EventArgs e)
    {
    }

    private void OnOutputDirTextChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Each handler below only forwards to the method that does the work. Several controls share
    /// one target: menuInputOpenFile and btnTool1 both add files, and a double click on the list
    /// plays the file just as OnOption2Click does.
    /// </summary>
    private void OnContextMenuOpening(object sender, CancelEventArgs e) { FilesContextMenu_Opening(sender, e); }
    private void OnConvertClick(object sender, EventArgs e) { bConvert_Click(sender, e); }
    /// <summary>
    /// The browse menu item goes through OnSelectClick, so the chosen folder is also checked.
    /// </summary>
    private void OnBrowseOutDirClick(object sender, EventArgs e) { OnSelectClick(sender, e); }
    private void OnInputOpenDirClick(object sender, EventArgs e) { OpenOutFolder(sender, e); }
    private void OnInputOpenFileClick(object sender, EventArgs e) { AddList_Click(sender, e); }
    private void OnTool1Click(object sender, EventArgs e) { AddList_Click(sender, e); }
    private void OnTool2Click(object sender, EventArgs e) { bDelSelect_Click(sender, e); }
    private void OnTool3Click(object sender, EventArgs e) { bClearList_Click(sender, e); }
    private void OnTool4Click(object sender, EventArgs e) { btnUp_ClickImpl(sender, e); }
    private void OnTool5Click(object sender, EventArgs e) { btnDown_ClickImpl(sender, e); }
    private void OnOption1Click(object sender, EventArgs e) { OptionsMenuItem_Click(sender, e); }
    private void OnOption2Click(object sender, EventArgs e) { PlayMenuItem_Click(sender, e); }
    private void OnFileListDoubleClick(object sender, EventArgs e) { PlayMenuItem_Click(sender, e); }
    private void OnEditClick(object sender, EventArgs e) { EditItemsMenuItem_Click(sender, e); }
    private void OnAction2Click(object sender, EventArgs e) { EditItemsMenuItem_Click(sender, e); }
    private void OnAction1Click(object sender, EventArgs e) { EditPresetsButton_Click(sender, e); }
    private void OnFormatSelectedIndexChanged(object sender, EventArgs e) { CategoryChanged(sender, e); }
    private void OnFileListDragEnter(object sender, DragEventArgs e) { FileList_DragEnterImpl(sender, e); }
    private void OnFileListDragDrop(object sender, DragEventArgs e) { FileList_DragDropImpl(sender, e); }
    private void OnFileListMouseUp(object sender, MouseEventArgs e) { FilesListView_MouseUp(sender, e); }
    private void OnOutputDirKeyDown(object sender, KeyEventArgs e) { tbxPath_KeyDownImpl(sender, e); }
    private void OnTimer1Tick(object sender, EventArgs e) { Timer_Tick(sender, e); }
    private void OnQuitClick(object sender, EventArgs e) { Close(); }

    private void OnSelectClick(object sender, EventArgs e)
    {
      btnBrowseOutFolder_Click(sender, e);
      // txtOutputDir is passed as the sender, so the browse result gets the same check as leaving
      // the text box.
      CheckOutputName(txtOutputDir, e);
    }

    private void OnTimer2Tick(object sender, EventArgs e)
    {
      // Stopping first makes timer2 fire only once per Start: each start gives one
      // UpdateSelectedIndex after the interval, not a repeating update.
      timer2.Stop();
      UpdateSelectedIndex();
    }

    private void OnTopMostClick(object sender, EventArgs e)
    {
      TopMost = !TopMost;
      // The menu check mark is set from TopMost after the toggle, so the two cannot drift apart.
      menuTopMost.Checked = TopMost;
    }

    private void OnHelpAboutClick(object sender, EventArgs e)
    {
      ShowMessage(GetAppTitleWithVersion(), Application.ProductName);
    }

    private void OnHelpContentsClick(object sender, EventArgs e)
    {
      // The desktop's opener takes the address as it takes a folder.
      FileUtils.OpenDirectory(Programs.HelpPageUrl);
    }
    #endregion

    /// <summary>
    /// The template is read from GetNameForm() on every access, so it always reflects that form's
    /// current template.
    /// </summary>
    private NameTemplate NamingTemplate { get { return GetNameForm().Template; } }

    /// <summary>
    /// Starts the conversion of the items once the progress window is shown.
    /// </summary>
    private void PassItemsToProgressForm(IList<ConversionItem> items)
    {
      // The variable is set to null first so the anonymous method can refer to itself and
      // unsubscribe. Without the unsubscribe, every later showing of the progress form would start
      // ConvertItems again.
      EventHandler start = null;
      start = delegate
      {
        GetProgressForm().Shown -= start;
        ConvertItems(items);
      };
      // The conversion does not begin here. It begins only when the progress form raises Shown.
      AddShownHandler(GetProgressForm(), start);
    }

    private DialogResult ShowMessage(string text, string caption)
    {
      // Passing this as the owner makes the message box modal to the main window.
      return MessageBox.Show(this, text, caption);
    }

    /// <summary>
    /// Widens the category list to its longest name.
    /// </summary>
    private void WidenCategoryDropDown(object sender, EventArgs e)
    {
      // The width starts at the combo's own width, so the drop-down never becomes narrower than
      // the box.
      int width = cmbFormat.Width;
      foreach (object item in cmbFormat.Items)
      {
        // The scroll bar width is added in case the list scrolls. For example, a 120 px combo
        // whose longest item measures 150 px, with a 17 px scroll bar, gets a 167 px drop-down.
        width = Math.Max(width, TextRenderer.MeasureText(item.ToString(), cmbFormat.Font).Width + SystemInformation.VerticalScrollBarWidth);
      }
      cmbFormat.DropDownWidth = width;
    }

    private void RefreshList()
    {
      // The column is resized before the repaint, so the refreshed list is drawn at its new width.
      layoutAdjuster.UpdateListColumn();
      fileList.Refresh(true);
    }

    private static string GetTempFolder()
    {
      return Path.GetTempPath();
    }

    private static string GetStopMenuItemText()
    {
      return Utils.GetLocalizedString("Stop");
    }

    private static string GetPlayMenuItemText()
    {
      return Utils.GetLocalizedString("Play");
    }

    private static string GetAllConvertedText()
    {
      return Utils.GetLocalizedString("All files were converted successfully.");
    }

    /// <summary>
    /// The text begins with a space because it follows a count. For example, "3" plus this text
    /// gives "3 file(s) were not converted."; the resource key also includes that space.
    /// </summary>
    private static string GetNotConvertedSuffix()
    {
      return Utils.GetLocalizedString(" file(s) were not converted.");
    }

    private static string GetSomeNotConvertedText()
    {
      return Utils.GetLocalizedString("Some files were not converted.");
    }

    private static string GetNoneConvertedText()
    {
      return Utils.GetLocalizedString("No files were converted.");
    }

    /// <summary>
    /// The indices are copied out of the live collection and sorted ascending. A selection made as
    /// 5 then 2 gives [2, 5], and no selection gives an empty list.
    /// </summary>
    internal static List<int> GetSelectedIndices(ListView list)
    {
      List<int> indices = new List<int>();
      foreach (int index in list.SelectedIndices)
      {
        indices.Add(index);
      }
      indices.Sort();
      return indices;
    }
    /// <summary>
    /// The comparison is ordinal and ignores case, so "A.mp4" and "a.MP4" do not differ. Two nulls
    /// count as equal, while null and "" differ.
    /// </summary>
    internal static bool DiffersIgnoringCase(string value, string other)
    {
      return !string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Calling Stop and then Start on a Forms timer restarts its interval from zero. Repeated calls
    /// therefore push the next tick back.
    /// </summary>
    internal static void RestartTimer(Timer timer)
    {
      timer.Stop();
      timer.Start();
    }
  }
}
