// Stand-in for the maker's DVDVideoSoft.AppFxApi library: the extender interface, the property and
// action names, and the conversion item and preset types the window passes around.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DVDVideoSoft.Api
{
    // The API library: nothing of it is called; the namespace is imported.
    internal static class ApiNamespace { }
}

namespace DVDVideoSoft.AppFxApi
{
    public static class Defs
    {
        public enum ACT
        {
            SaveState, ModifyOptionsForm, OnItemComplete, OnMainAction, OnCreateConversionItems, ItemsChanged,
            OnAllItemsComplete, PostConvert, CheckButtonsState, OnFinalCultureChanged, OnAppThemeChanged,
            OnProcessingCancelled, OnCultureChanged, AddItem, BeforeConfigurationChanged, ConfigurationChanged
        }

        public enum PN
        {
            LastCategoryIndex, LastPresetIndex, IsRelocatingControlsEnabled, RelocatedControls, Completed, ShutDown,
            LastOutputFolder, AppPath, CreateITunesPlaylist, AvailableThemes, CurrentTheme, CurrentCulture, VersionStr
        }

        public enum PC_ONOFF { Off, On }
    }

    /// <summary>An application extender: a plug-in that takes part in the window's actions.</summary>
    public interface IAppExtender
    {
        object DoAction(Defs.ACT action, Form form, object arg1, object arg2);
        object Get(object key);
    }

    /// <summary>A list that answers Length as an array does.</summary>
    public class CountedList<T> : List<T>
    {
        public int Length { get { return Count; } }
    }

    /// <summary>The audio tracks of a source file.</summary>
    public class TrackSet
    {
        public class BasicTrackInfo
        {
            public string Name { get; set; }
            /// <summary>Ordinal of the track among the file's audio streams.</summary>
            public int InternalIndex { get; set; }
        }

        public TrackSet() { Tracks = new CountedList<BasicTrackInfo>(); }
        public CountedList<BasicTrackInfo> Tracks { get; private set; }
    }

    /// <summary>What is known of a source file and the tags to write into its output.</summary>
    public class ConversionInfo
    {
        public ConversionInfo()
        {
            SelectedVideoTrackId = -1;
            SelectedAudioTrackIds = new CountedList<int> { 0 };
        }
        [Browsable(false)] public int SelectedVideoTrackId { get; set; }
        [Browsable(false)] public CountedList<int> SelectedAudioTrackIds { get; private set; }
        [Browsable(false)] public double Duration { get; set; }
        [Browsable(false)] public double OriginalFrameRate { get; set; }
        public string Artist { get; set; }
        public string Title { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        public string Year { get; set; }
        public string Comment { get; set; }
        public string Track { get; set; }
        [Browsable(false)] public string ArtworkFileName { get; set; }
    }

    public class ConversionItem
    {
        public ConversionItem(string fileName, string name, object info, object trackSet)
        {
            FileName = fileName;
            Name = name;
            Info = info;
            TrackSet = trackSet;
        }
        public string FileName { get; private set; }
        public string Name { get; private set; }
        public string OutFileName { get; set; }
        public object Info { get; private set; }
        public object TrackSet { get; private set; }
    }

    public class FileAdditionException : Exception
    {
        public enum ErrorTypeEnum { AlreadyExist, Unknown }
        public FileAdditionException(string message, ErrorTypeEnum type) : base(message) { ErrorType = type; }
        public ErrorTypeEnum ErrorType { get; private set; }
    }

    public class BasicErrorInfo
    {
        public BasicErrorInfo(Exception exc) { Exc = exc; }
        public Exception Exc { get; private set; }
    }

    /// <summary>A conversion preset: what ffmpeg makes of a source.</summary>
    public class Preset
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        /// <summary>Output extension with its dot, e.g. ".mp4".</summary>
        public string Extension { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        /// <summary>ffmpeg video encoder; empty for an audio-only preset.</summary>
        public string VideoCodec { get; set; }
        public string VideoBitrate { get; set; }
        public string FrameRate { get; set; }
        public string AudioCodec { get; set; }
        public string AudioBitrate { get; set; }

        public Preset Clone() { return (Preset)MemberwiseClone(); }
        public override string ToString() { return Name; }
    }

    /// <summary>The presets of the XML preset file.</summary>
    public class PresetCollection
    {
        private static readonly string[] Fields = { "Name", "Description", "Category", "Extension", "VideoWidth", "VideoHeight",
            "VideoCodec", "VideoBitrate", "FrameRate", "AudioCodec", "AudioBitrate" };
        private string fileName;

        public PresetCollection() { Presets = new List<Preset>(); DefaultCategory = ""; }

        public List<Preset> Presets { get; private set; }
        public string DefaultCategory { get; set; }

        public IList<string> Categories
        {
            get
            {
                List<string> categories = new List<string>();
                foreach (Preset preset in Presets)
                    if (!categories.Contains(preset.Category))
                        categories.Add(preset.Category);
                return categories;
            }
        }

        public void Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            List<Preset> presets = new List<Preset>();
            foreach (XmlElement el in doc.DocumentElement.SelectNodes("Preset"))
            {
                Preset preset = new Preset();
                foreach (string field in Fields)
                {
                    var prop = typeof(Preset).GetProperty(field);
                    string value = el.GetAttribute(field);
                    prop.SetValue(preset, prop.PropertyType == typeof(int) ? (object)(value == "" ? 0 : int.Parse(value, CultureInfo.InvariantCulture)) : value);
                }
                presets.Add(preset);
            }
            Presets = presets;
            DefaultCategory = doc.DocumentElement.GetAttribute("DefaultCategory");
            fileName = path;
        }

        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Presets");
            root.SetAttribute("DefaultCategory", DefaultCategory);
            doc.AppendChild(root);
            foreach (Preset preset in Presets)
            {
                XmlElement el = doc.CreateElement("Preset");
                foreach (string field in Fields)
                    el.SetAttribute(field, Convert.ToString(typeof(Preset).GetProperty(field).GetValue(preset), CultureInfo.InvariantCulture));
                root.AppendChild(el);
            }
            doc.Save(fileName);
        }
    }
}
