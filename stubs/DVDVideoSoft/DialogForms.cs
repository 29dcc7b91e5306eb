// Stand-in for the maker's dialogs DVDVideoSoft.DialogForms and DVDVideoSoft.PresetEditor: small real
// WinForms dialogs, each editing its objects in a PropertyGrid.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using Microsoft.Win32;

namespace DVDVideoSoft.DialogForms
{
    public enum ProgressDisplayMode { ProgressSimple, ProgressDetailed, Completed }

    public enum ProgressColorKind { Current, Error }

    public class ProcessingString
    {
        public enum StringKind { Text, InProgress, Success }

        public ProcessingString(string text, Color color) { Kind = StringKind.Text; Text = text; Color = color; }
        public ProcessingString(StringKind kind)
        {
            Kind = kind;
            Text = kind == StringKind.Success ? "Conversion completed successfully." : "...";
            Color = SystemColors.ControlText;
        }
        public StringKind Kind { get; private set; }
        public string Text { get; private set; }
        public Color Color { get; private set; }
    }

    /// <summary>A dialog with OK and Cancel buttons below its content.</summary>
    public class DialogBase : LocalizableForm
    {
        protected readonly FlowLayoutPanel Buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };

        public DialogBase(string caption, bool withCancel)
        {
            Text = caption;
            Size = new Size(460, 420);
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = AddButton("OK", DialogResult.OK);
            if (withCancel)
                CancelButton = AddButton("Cancel", DialogResult.Cancel);
            Controls.Add(Buttons);
        }

        public Button AddButton(string text, DialogResult result)
        {
            Button button = new Button { Text = text, DialogResult = result, Name = "btn" + text.Replace(" ", ""), AutoSize = true };
            Buttons.Controls.Add(button);
            return button;
        }

        protected void AddFill(Control control)
        {
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            control.BringToFront();
        }
    }

    /// <summary>The progress window: the items as they are processed, the item's and the total progress, Stop.</summary>
    public class FormProgress : DialogBase
    {
        public delegate void StopProgressHandler();
        public enum CommonIcons { Info, Error }

        private readonly StopProgressHandler stopHandler;
        private readonly ListBox strings = new ListBox { DrawMode = DrawMode.OwnerDrawFixed, Name = "lstProcess" };
        private readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Top, Name = "progress" };
        private readonly ProgressBar total = new ProgressBar { Dock = DockStyle.Top, Name = "total" };
        private readonly Button stop;
        private ProgressDisplayMode displayMode;
        private string captionBase = "";

        public FormProgress(StopProgressHandler stopHandler, Form owner) : base("", false)
        {
            this.stopHandler = stopHandler;
            Owner = owner;
            stop = (Button)AcceptButton;
            stop.Text = "Stop";
            stop.DialogResult = DialogResult.None;
            stop.Click += delegate { if (displayMode == ProgressDisplayMode.Completed) HideAndClear(); else this.stopHandler(); };
            // Closing the window does what its button does: during a run it stops the run (the window goes when the run
            // has ended), after it the report is cleared.
            FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                if (displayMode == ProgressDisplayMode.Completed)
                    strings.Items.Clear();
                else if (DialogResult != DialogResult.OK) { e.Cancel = true; this.stopHandler(); }
            };
            strings.DrawItem += DrawString;
            AddFill(strings);
            Controls.Add(total);
            Controls.Add(progress);
        }

        public bool ShowProgressInCaption { get; set; }

        public ProgressDisplayMode DisplayMode
        {
            get { return displayMode; }
            set
            {
                displayMode = value;
                total.Visible = value == ProgressDisplayMode.ProgressDetailed;
                stop.Text = value == ProgressDisplayMode.Completed ? "Close" : "Stop";
            }
        }

        /// <summary>The lines shown, for the user and for tests.</summary>
        public IList<ProcessingString> ProcessStrings
        {
            get { List<ProcessingString> list = new List<ProcessingString>(); foreach (ProcessingString s in strings.Items) list.Add(s); return list; }
        }

        public int Progress { get { return progress.Value; } }

        public void SetCaptionBase(string caption, bool unused) { captionBase = caption; Text = caption; }

        public void ShowProgressForm(Form owner)
        {
            Text = captionBase;
            DialogResult = DialogResult.None;
            ShowDialog(owner);
        }

        public void HideAndClear()
        {
            if (Modal)
                DialogResult = DialogResult.OK;
            else
                Hide();
            strings.Items.Clear();
            progress.Value = 0;
            total.Value = 0;
        }

        public void SetProgress(int value)
        {
            progress.Value = Math.Max(0, Math.Min(100, value));
            if (ShowProgressInCaption) Text = value + "% " + captionBase;
        }

        public void SetTotalProgress(int value) { total.Value = Math.Max(0, Math.Min(100, value)); }

        public void AddProcessString(ProcessingString s) { strings.Items.Add(s); strings.TopIndex = strings.Items.Count - 1; }

        public void AddProcessString(string text, CommonIcons icon, Color color) { AddProcessString(new ProcessingString(text, color)); }

        public void RemoveLastProcessString()
        {
            if (strings.Items.Count > 0)
                strings.Items.RemoveAt(strings.Items.Count - 1);
        }

        public Color GetColor(ProgressColorKind kind)
        {
            return kind == ProgressColorKind.Error ? Color.Red : SystemColors.ControlText;
        }

        private void DrawString(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                ProcessingString s = (ProcessingString)strings.Items[e.Index];
                using (Brush brush = new SolidBrush(s.Color))
                    e.Graphics.DrawString(s.Text, e.Font, brush, e.Bounds.Location);
            }
        }
    }

    /// <summary>The output name pattern: {Name} stands for the source file's name.</summary>
    public class NameTemplate
    {
        public const string DefaultPattern = "{Name}";

        public NameTemplate() { Pattern = DefaultPattern; Extension = ""; }

        public string Pattern { get; set; }
        /// <summary>Output extension with its dot.</summary>
        public string Extension { get; set; }

        public string MakeName(string sourceFileName, bool withExtension)
        {
            string name = Pattern.Replace("{Name}", Path.GetFileNameWithoutExtension(sourceFileName))
                .Replace("{Date}", DateTime.Now.ToString("yyyy-MM-dd"));
            return withExtension ? name + Extension : name;
        }
    }

    /// <summary>Edits the output name pattern, kept under the registry key.</summary>
    public class NameFormatForm : DialogBase
    {
        private const string ValueName = "NamingTemplate";
        private readonly string regKey;
        private readonly TextBox pattern = new TextBox { Name = "txtPattern" };
        private readonly Label example = new Label { Name = "lblExample", Dock = DockStyle.Top, Height = 40 };

        public NameFormatForm(string caption, string regKey, bool unused) : base(caption, true)
        {
            this.regKey = regKey;
            Template = new NameTemplate();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regKey))
                if (key != null && key.GetValue(ValueName) is string)
                    Template.Pattern = (string)key.GetValue(ValueName);
            Height = 160;
            pattern.Dock = DockStyle.Top;
            pattern.TextChanged += delegate { example.Text = "{Name} = source file name, {Date} = today\r\n" + new NameTemplate { Pattern = pattern.Text, Extension = Extension }.MakeName("video.avi", true); };
            Controls.Add(example);
            Controls.Add(pattern);
        }

        public NameTemplate Template { get; private set; }

        public string Extension
        {
            get { return Template.Extension; }
            set { Template.Extension = value; }
        }

        protected override void OnShown(EventArgs e)
        {
            pattern.Text = Template.Pattern;
            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (DialogResult != DialogResult.OK || pattern.Text.Trim().Length == 0)
                return;
            Template.Pattern = pattern.Text;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(regKey))
                key.SetValueSafe(ValueName, Template.Pattern);
        }
    }

    /// <summary>Edits the tags of the selected items.</summary>
    public class TagsForm : DialogBase
    {
        private readonly PropertyGrid grid = new PropertyGrid { Name = "grid", ToolbarVisible = false };

        public TagsForm() : base("Tags", true) { AddFill(grid); }

        public bool ShowModal(Form owner, IList<ConversionItem> items)
        {
            if (items.Count == 0)
                return false;
            List<ConversionInfo> copies = new List<ConversionInfo>();
            foreach (ConversionItem item in items)
                copies.Add(CopyTags((ConversionInfo)item.Info, new ConversionInfo()));
            grid.SelectedObjects = copies.ToArray();
            if (ShowDialog(owner) != DialogResult.OK)
                return false;
            for (int i = 0; i < items.Count; i++)
                CopyTags(copies[i], (ConversionInfo)items[i].Info);
            return true;
        }

        private static ConversionInfo CopyTags(ConversionInfo from, ConversionInfo to)
        {
            to.Artist = from.Artist; to.Title = from.Title; to.Album = from.Album; to.Genre = from.Genre;
            to.Year = from.Year; to.Comment = from.Comment; to.Track = from.Track;
            return to;
        }
    }

    /// <summary>The options: shut down after conversion, iTunes playlist, culture, theme, version.</summary>
    public class OptionsForm : DialogBase
    {
        public const string ITunesInstalled_PN = "ITunesInstalled";

        public class Options
        {
            [DisplayName("Shut down the computer after conversion")] public bool ShutDown { get; set; }
            [DisplayName("Create iTunes playlist")] public bool CreateITunesPlaylist { get; set; }
            [DisplayName("Language"), TypeConverter(typeof(ChoiceConverter))] public string Culture { get; set; }
            [TypeConverter(typeof(ChoiceConverter))] public string Theme { get; set; }
            [ReadOnly(true)] public string Version { get; set; }
        }

        /// <summary>The themes, or the cultures, to choose from.</summary>
        private class ChoiceConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                if (context.PropertyDescriptor.Name == "Theme")
                    return new StandardValuesCollection(ThemeLoader.Themes);
                List<string> cultures = new List<string>();
                foreach (System.Globalization.CultureInfo culture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
                    cultures.Add(culture.Name);
                cultures.Sort();
                return new StandardValuesCollection(cultures);
            }
        }

        private readonly PropertyGrid grid = new PropertyGrid { Name = "grid", ToolbarVisible = false };

        public OptionsForm(Form owner) : base("Options", true)
        {
            AddFill(grid);
            AddButton("Check for updates", DialogResult.None).Click += delegate { if (CheckUpdatesClicked != null) CheckUpdatesClicked(this, EventArgs.Empty); };
        }

        public event Action<string> CultureChanged;
        public event Action<string> AppThemeChanged;
        public event EventHandler CheckUpdatesClicked;

        public Options Edited { get; private set; }

        public DialogResult ShowModal(PropsProvider props)
        {
            Edited = new Options
            {
                ShutDown = props.Get(Defs.PN.ShutDown, Defs.PC_ONOFF.Off) == Defs.PC_ONOFF.On,
                CreateITunesPlaylist = props.GetInt(Defs.PN.CreateITunesPlaylist) == 1,
                Culture = props.GetString(Defs.PN.CurrentCulture),
                Theme = props.GetString(Defs.PN.CurrentTheme),
                Version = props.GetString(Defs.PN.VersionStr)
            };
            string oldCulture = Edited.Culture, oldTheme = Edited.Theme;
            grid.SelectedObject = Edited;
            DialogResult result = ShowDialog(Owner);
            if (result != DialogResult.OK)
                return result;
            props.Set(Defs.PN.ShutDown, Edited.ShutDown ? Defs.PC_ONOFF.On : Defs.PC_ONOFF.Off);
            props.Set(Defs.PN.CreateITunesPlaylist, Edited.CreateITunesPlaylist && props.Get(ITunesInstalled_PN, false) ? 1 : 0);
            props.Set(Defs.PN.CurrentCulture, Edited.Culture ?? "");
            props.Set(Defs.PN.CurrentTheme, Edited.Theme ?? "");
            if (Edited.Culture != oldCulture && CultureChanged != null)
                CultureChanged(Edited.Culture ?? "");
            if (Edited.Theme != oldTheme && AppThemeChanged != null)
                AppThemeChanged(Edited.Theme);
            return result;
        }
    }
}

namespace DVDVideoSoft.PresetEditor.HTMLPresets
{
    // Imported, nothing of it called.
    internal static class HTMLPresetsNamespace { }
}

namespace DVDVideoSoft.PresetEditor.JSONPresets
{
    // Imported, nothing of it called.
    internal static class JSONPresetsNamespace { }
}

namespace DVDVideoSoft.PresetEditor
{
    using DVDVideoSoft.DialogForms;

    public interface IPresetEditor
    {
        /// <summary>Name of the property that hands the editor the converter's capability.</summary>
        string CapabilityKey { get; }
        /// <summary>Name of the property that hands the editor the app extender.</summary>
        string ExtenderKey { get; }
        PresetCollection Presets { get; set; }
        bool ShowModal(Form owner, PropsProvider props, Preset current, out Preset selected);
    }

    /// <summary>The preset editor: the presets on the left, the selected one's fields on the right.</summary>
    public class PresetEditorForm : DialogBase, IPresetEditor
    {
        private readonly ListBox list = new ListBox { Name = "lstPresets", Dock = DockStyle.Left, Width = 180 };
        private readonly PropertyGrid grid = new PropertyGrid { Name = "grid", ToolbarVisible = false };

        public PresetEditorForm() : base("Presets", true)
        {
            Width = 620;
            AddFill(grid);
            Controls.Add(list);
            list.SelectedIndexChanged += delegate { grid.SelectedObject = list.SelectedItem; };
            grid.PropertyValueChanged += delegate { list.Items[list.SelectedIndex] = list.SelectedItem; };
        }

        public string CapabilityKey { get { return "PresetEditor.Capability"; } }
        public string ExtenderKey { get { return "PresetEditor.Extender"; } }
        public PresetCollection Presets { get; set; }

        public bool ShowModal(Form owner, PropsProvider props, Preset current, out Preset selected)
        {
            list.Items.Clear();
            foreach (Preset preset in Presets.Presets)
            {
                Preset copy = preset.Clone();
                list.Items.Add(copy);
                if (preset == current)
                    list.SelectedItem = copy;
            }
            if (list.SelectedIndex < 0 && list.Items.Count > 0)
                list.SelectedIndex = 0;
            selected = null;
            if (ShowDialog(owner) != DialogResult.OK)
                return false;
            Presets.Presets.Clear();
            foreach (Preset preset in list.Items)
                Presets.Presets.Add(preset);
            selected = list.SelectedItem as Preset;
            return true;
        }
    }
}
