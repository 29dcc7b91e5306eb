using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Controls;

namespace FreeVideoToApp
{
    /// <summary>
    /// Main window
    /// </summary>
    public sealed partial class Main : DvsMain
    {
        #region Appearance setup methods
        /// <summary>
        /// Creates the controls and applies their resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.openFilesDialog = new System.Windows.Forms.OpenFileDialog();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuConvert = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuHelpContents = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBrowseOutDir = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuInputOpenDir = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuOption1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuInputOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuOption2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTopMost = new System.Windows.Forms.ToolStripMenuItem();
            this.menuQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnTool1 = new System.Windows.Forms.Button();
            this.btnTool2 = new System.Windows.Forms.Button();
            this.btnTool3 = new System.Windows.Forms.Button();
            this.btnTool4 = new System.Windows.Forms.Button();
            this.btnTool5 = new System.Windows.Forms.Button();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.lblTitle = new System.Windows.Forms.Label();
            this.cmbProfile = new DVDVideoSoft.Controls.DoubleCombo();
            this.cmbFormat = new System.Windows.Forms.ComboBox();
            this.lblPreset = new System.Windows.Forms.Label();
            this.lblOutputDir = new System.Windows.Forms.Label();
            this.btnSelect = new System.Windows.Forms.Button();
            this.fileList = new DVDVideoSoft.Controls.SkinListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.btnAbout = new System.Windows.Forms.Button();
            this.btnConvert = new System.Windows.Forms.Button();
            this.btnAction1 = new System.Windows.Forms.Button();
            this.txtOutputDir = new System.Windows.Forms.TextBox();
            this.btnOpenDir = new System.Windows.Forms.Button();
            this.btnAction2 = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            //
            // openFilesDialog
            //
            this.openFilesDialog.Multiselect = true;
            //
            // contextMenu
            //
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.menuConvert,
                this.menuSeparator1,
                this.menuHelpContents,
                this.menuHelpAbout,
                this.menuBrowseOutDir,
                this.menuSeparator2,
                this.menuInputOpenDir,
                this.menuSeparator3,
                this.menuOption1,
                this.menuEdit,
                this.menuSeparator4,
                this.menuInputOpenFile,
                this.menuSeparator5,
                this.menuOption2,
                this.menuTopMost,
                this.menuQuit});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            //
            // menuConvert
            //
            this.menuConvert.Name = "menuConvert";
            resources.ApplyResources(this.menuConvert, "menuConvert");
            this.menuConvert.Click += new System.EventHandler(this.OnConvertClick);
            //
            // menuSeparator1
            //
            this.menuSeparator1.Name = "menuSeparator1";
            resources.ApplyResources(this.menuSeparator1, "menuSeparator1");
            //
            // menuHelpContents
            //
            this.menuHelpContents.Name = "menuHelpContents";
            resources.ApplyResources(this.menuHelpContents, "menuHelpContents");
            this.menuHelpContents.Click += new System.EventHandler(this.OnHelpContentsClick);
            //
            // menuHelpAbout
            //
            this.menuHelpAbout.Name = "menuHelpAbout";
            resources.ApplyResources(this.menuHelpAbout, "menuHelpAbout");
            this.menuHelpAbout.Click += new System.EventHandler(this.OnHelpAboutClick);
            //
            // menuBrowseOutDir
            //
            this.menuBrowseOutDir.Name = "menuBrowseOutDir";
            resources.ApplyResources(this.menuBrowseOutDir, "menuBrowseOutDir");
            this.menuBrowseOutDir.Click += new System.EventHandler(this.OnBrowseOutDirClick);
            //
            // menuSeparator2
            //
            this.menuSeparator2.Name = "menuSeparator2";
            resources.ApplyResources(this.menuSeparator2, "menuSeparator2");
            //
            // menuInputOpenDir
            //
            this.menuInputOpenDir.Name = "menuInputOpenDir";
            resources.ApplyResources(this.menuInputOpenDir, "menuInputOpenDir");
            this.menuInputOpenDir.Click += new System.EventHandler(this.OnInputOpenDirClick);
            //
            // menuSeparator3
            //
            this.menuSeparator3.Name = "menuSeparator3";
            resources.ApplyResources(this.menuSeparator3, "menuSeparator3");
            //
            // menuOption1
            //
            this.menuOption1.Name = "menuOption1";
            resources.ApplyResources(this.menuOption1, "menuOption1");
            this.menuOption1.Click += new System.EventHandler(this.OnOption1Click);
            //
            // menuEdit
            //
            this.menuEdit.Name = "menuEdit";
            resources.ApplyResources(this.menuEdit, "menuEdit");
            this.menuEdit.Click += new System.EventHandler(this.OnEditClick);
            //
            // menuSeparator4
            //
            this.menuSeparator4.Name = "menuSeparator4";
            resources.ApplyResources(this.menuSeparator4, "menuSeparator4");
            //
            // menuInputOpenFile
            //
            this.menuInputOpenFile.Name = "menuInputOpenFile";
            resources.ApplyResources(this.menuInputOpenFile, "menuInputOpenFile");
            this.menuInputOpenFile.Click += new System.EventHandler(this.OnInputOpenFileClick);
            //
            // menuSeparator5
            //
            this.menuSeparator5.Name = "menuSeparator5";
            resources.ApplyResources(this.menuSeparator5, "menuSeparator5");
            //
            // menuOption2
            //
            this.menuOption2.Name = "menuOption2";
            resources.ApplyResources(this.menuOption2, "menuOption2");
            this.menuOption2.Click += new System.EventHandler(this.OnOption2Click);
            //
            // menuTopMost
            //
            this.menuTopMost.Name = "menuTopMost";
            resources.ApplyResources(this.menuTopMost, "menuTopMost");
            this.menuTopMost.Click += new System.EventHandler(this.OnTopMostClick);
            //
            // menuQuit
            //
            this.menuQuit.Name = "menuQuit";
            resources.ApplyResources(this.menuQuit, "menuQuit");
            this.menuQuit.Click += new System.EventHandler(this.OnQuitClick);
            //
            // saveFileDialog
            //
            this.saveFileDialog.DefaultExt = "mp4";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            //
            // openFileDialog
            //
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            //
            // timer1
            //
            this.timer1.Tick += new System.EventHandler(this.OnTimer1Tick);
            //
            // btnTool1
            //
            resources.ApplyResources(this.btnTool1, "btnTool1");
            this.btnTool1.Name = "btnTool1";
            this.toolTip.SetToolTip(this.btnTool1, resources.GetString("btnTool1.ToolTip"));
            this.btnTool1.UseVisualStyleBackColor = true;
            this.btnTool1.Click += new System.EventHandler(this.OnTool1Click);
            //
            // btnTool2
            //
            resources.ApplyResources(this.btnTool2, "btnTool2");
            this.btnTool2.Name = "btnTool2";
            this.toolTip.SetToolTip(this.btnTool2, resources.GetString("btnTool2.ToolTip"));
            this.btnTool2.UseVisualStyleBackColor = true;
            this.btnTool2.Click += new System.EventHandler(this.OnTool2Click);
            //
            // btnTool3
            //
            resources.ApplyResources(this.btnTool3, "btnTool3");
            this.btnTool3.Name = "btnTool3";
            this.toolTip.SetToolTip(this.btnTool3, resources.GetString("btnTool3.ToolTip"));
            this.btnTool3.UseVisualStyleBackColor = true;
            this.btnTool3.Click += new System.EventHandler(this.OnTool3Click);
            //
            // btnTool4
            //
            resources.ApplyResources(this.btnTool4, "btnTool4");
            this.btnTool4.Name = "btnTool4";
            this.toolTip.SetToolTip(this.btnTool4, resources.GetString("btnTool4.ToolTip"));
            this.btnTool4.UseVisualStyleBackColor = true;
            this.btnTool4.Click += new System.EventHandler(this.OnTool4Click);
            //
            // btnTool5
            //
            resources.ApplyResources(this.btnTool5, "btnTool5");
            this.btnTool5.Name = "btnTool5";
            this.toolTip.SetToolTip(this.btnTool5, resources.GetString("btnTool5.ToolTip"));
            this.btnTool5.UseVisualStyleBackColor = true;
            this.btnTool5.Click += new System.EventHandler(this.OnTool5Click);
            //
            // timer2
            //
            this.timer2.Tick += new System.EventHandler(this.OnTimer2Tick);
            //
            // lblTitle
            //
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.Name = "lblTitle";
            //
            // cmbProfile
            //
            this.cmbProfile.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.cmbProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProfile.DynamicItemHeight = true;
            resources.ApplyResources(this.cmbProfile, "cmbProfile");
            this.cmbProfile.FormattingEnabled = true;
            this.cmbProfile.Line1Font = new System.Drawing.Font("Times New Roman", 8.1F);
            this.cmbProfile.Line2Font = new System.Drawing.Font("Times New Roman", 7.9F);
            this.cmbProfile.MaximumSize = new System.Drawing.Size(560, 0);
            this.cmbProfile.Name = "cmbProfile";
            this.cmbProfile.PreciseHeight = 30;
            //
            // cmbFormat
            //
            this.cmbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbFormat, "cmbFormat");
            this.cmbFormat.FormattingEnabled = true;
            this.cmbFormat.Name = "cmbFormat";
            this.cmbFormat.Text = "";
            this.cmbFormat.SelectedIndexChanged += new System.EventHandler(this.OnFormatSelectedIndexChanged);
            //
            // lblPreset
            //
            resources.ApplyResources(this.lblPreset, "lblPreset");
            this.lblPreset.BackColor = System.Drawing.Color.Transparent;
            this.lblPreset.Name = "lblPreset";
            //
            // lblOutputDir
            //
            this.lblOutputDir.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblOutputDir, "lblOutputDir");
            this.lblOutputDir.Name = "lblOutputDir";
            //
            // btnSelect
            //
            resources.ApplyResources(this.btnSelect, "btnSelect");
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.OnSelectClick);
            //
            // fileList
            //
            this.fileList.AllowDrop = true;
            this.fileList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2});
            this.fileList.ContextMenuStrip = this.contextMenu;
            this.fileList.DrawBackgroundImage = true;
            this.fileList.FullRowSelect = true;
            this.fileList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.fileList.HideSelection = false;
            resources.ApplyResources(this.fileList, "fileList");
            this.fileList.Name = "fileList";
            this.fileList.UseCompatibleStateImageBehavior = false;
            this.fileList.View = System.Windows.Forms.View.Details;
            this.fileList.DoubleClick += new System.EventHandler(this.OnFileListDoubleClick);
            this.fileList.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnFileListDragDrop);
            this.fileList.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnFileListDragEnter);
            this.fileList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnFileListMouseUp);
            //
            // columnHeader1
            //
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            //
            // btnAbout
            //
            resources.ApplyResources(this.btnAbout, "btnAbout");
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.UseVisualStyleBackColor = true;
            this.btnAbout.Click += new System.EventHandler(this.OnHelpAboutClick);
            //
            // btnConvert
            //
            this.btnConvert.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnConvert, "btnConvert");
            this.btnConvert.Name = "btnConvert";
            this.btnConvert.UseVisualStyleBackColor = true;
            this.btnConvert.Click += new System.EventHandler(this.OnConvertClick);
            //
            // btnAction1
            //
            resources.ApplyResources(this.btnAction1, "btnAction1");
            this.btnAction1.Name = "btnAction1";
            this.btnAction1.UseVisualStyleBackColor = true;
            this.btnAction1.Click += new System.EventHandler(this.OnAction1Click);
            //
            // txtOutputDir
            //
            this.txtOutputDir.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.txtOutputDir, "txtOutputDir");
            this.txtOutputDir.Name = "txtOutputDir";
            this.txtOutputDir.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnOutputDirKeyDown);
            this.txtOutputDir.TextChanged += new System.EventHandler(this.OnOutputDirTextChanged);
            //
            // btnOpenDir
            //
            resources.ApplyResources(this.btnOpenDir, "btnOpenDir");
            this.btnOpenDir.Name = "btnOpenDir";
            this.btnOpenDir.UseVisualStyleBackColor = true;
            this.btnOpenDir.Click += new System.EventHandler(this.OnInputOpenDirClick);
            //
            // btnAction2
            //
            resources.ApplyResources(this.btnAction2, "btnAction2");
            this.btnAction2.Name = "btnAction2";
            this.btnAction2.UseVisualStyleBackColor = true;
            this.btnAction2.Click += new System.EventHandler(this.OnAction2Click);
            //
            // lblInfo
            //
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Name = "lblInfo";
            //
            // Main
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnTool1);
            this.Controls.Add(this.cmbProfile);
            this.Controls.Add(this.btnTool2);
            this.Controls.Add(this.btnTool3);
            this.Controls.Add(this.cmbFormat);
            this.Controls.Add(this.lblPreset);
            this.Controls.Add(this.lblOutputDir);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.fileList);
            this.Controls.Add(this.btnAbout);
            this.Controls.Add(this.btnConvert);
            this.Controls.Add(this.btnAction1);
            this.Controls.Add(this.txtOutputDir);
            this.Controls.Add(this.btnOpenDir);
            this.Controls.Add(this.btnTool4);
            this.Controls.Add(this.btnTool5);
            this.Controls.Add(this.btnAction2);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Main";
            this.Activated += new System.EventHandler(this.OnMainActivated);
            this.Load += new System.EventHandler(this.OnMainLoad);
            this.Shown += new System.EventHandler(this.OnMainShown);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
