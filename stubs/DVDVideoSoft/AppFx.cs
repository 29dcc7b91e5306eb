// Stand-in for the maker's application framework DVDVideoSoft.AppFx: the base window DvsMain and what it
// brings (settings under the registry key, the app's property manager, localisation, themes, the log).
// Plain stand-ins here: the update server (CheckForUpdates reports it cannot be reached), the offer screen
// (showOfferScreen shows nothing), the theme loader (two built-in themes, no skins) and NativeMethods.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using Microsoft.Win32;

namespace DVDVideoSoft.AppFx
{
    public delegate void VoidIntDelegate(int value);

    public enum UIProgressState { NoProgress, Normal }

    public class InitException : Exception { public InitException(string message) : base(message) { } }

    public class ModuleMissingException : Exception { public ModuleMissingException(string message) : base(message) { } }

    /// <summary>The log: every line goes to System.Diagnostics.Trace.</summary>
    public class Logger
    {
        public bool IsTraceEnabled { get { return true; } }
        public bool IsDebugEnabled { get { return true; } }
        public bool IsInfoEnabled { get { return true; } }
        public bool IsErrorEnabled { get { return true; } }
        public void Trace(string text) { Write("TRACE", text); }
        public void Debug(string text) { Write("DEBUG", text); }
        public void Info(string text) { Write("INFO", text); }
        public void Error(string text) { Write("ERROR", text); }
        private static void Write(string level, string text) { System.Diagnostics.Trace.WriteLine(level + " " + text); }
    }

    /// <summary>The extender used when no plug-in is loaded: it logs each action and handles none.</summary>
    public class DummyExtender : IAppExtender
    {
        public object DoAction(Defs.ACT action, Form form, object arg1, object arg2)
        {
            DvsMain.Log.Trace("Extender action: " + action);
            return null;
        }
        public object Get(object key) { return null; }
    }

    public static class NativeMethods
    {
        /// <summary>Stand-in for uxtheme's IsThemeActive: 1 where visual styles render.</summary>
        public static int IsThemeActive() { return Application.RenderWithVisualStyles ? 1 : 0; }
    }

    public interface IPropsSaveToHelper { void SaveTo(RegistryPropsWriter writer); }

    public class RegistryPropsReader
    {
        private readonly string keyName;
        public RegistryPropsReader(string keyName) { this.keyName = keyName; }
        public IDictionary<string, object> ReadAll()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
                if (key != null)
                    foreach (string name in key.GetValueNames())
                        values[name] = key.GetValue(name);
            return values;
        }
    }

    public class RegistryPropsWriter
    {
        private readonly string keyName;
        public RegistryPropsWriter(string keyName) { this.keyName = keyName; }
        public void Write(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
                key.SetValueSafe(name, value is int ? value : Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Named settings, read from the registry key and written back to it.</summary>
    public class PropsProvider : IPropsSaveToHelper
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public PropsProvider(RegistryPropsReader reader)
        {
            foreach (KeyValuePair<string, object> pair in reader.ReadAll())
                values[pair.Key] = pair.Value;
        }

        public T Get<T>(object key, T defaultValue)
        {
            object value;
            if (!values.TryGetValue(key.ToString(), out value) || value == null)
                return defaultValue;
            if (value is T)
                return (T)value;
            try
            {
                if (typeof(T).IsEnum)
                    return (T)Enum.Parse(typeof(T), value.ToString());
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public string GetString(object key) { return Get<string>(key, null); }
        public int GetInt(object key) { return Get(key, 0); }
        public bool ContainsKey(object key) { return values.ContainsKey(key.ToString()); }
        public void Set(object key, object value) { values[key.ToString()] = value; }

        public void SaveTo(RegistryPropsWriter writer)
        {
            foreach (KeyValuePair<string, object> pair in values)
                if (pair.Value is string || pair.Value is int || pair.Value is bool || pair.Value is Enum)
                    writer.Write(pair.Key, pair.Value);
        }
    }

    /// <summary>The application's own properties: the program folder and the appSettings of its .config file.</summary>
    public class PropertyManager
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public PropertyManager(string appPath, string configFile)
        {
            values[Defs.PN.AppPath.ToString()] = appPath;
            if (!File.Exists(configFile))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(configFile);
            foreach (XmlElement add in doc.SelectNodes("/configuration/appSettings/add"))
                values[add.GetAttribute("key")] = add.GetAttribute("value");
        }

        public string this[string name]
        {
            get { string value; return values.TryGetValue(name, out value) ? value : null; }
        }

        /// <summary>Creates the object whose type the property names.</summary>
        public object GetCodeObject(string name)
        {
            string typeName = this[name];
            Type type = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }

    public interface ILocalizable
    {
        void SetCulture(string culture);
        void OnSystemThemeChanged(bool visualStylesEnabled);
    }

    /// <summary>A form that follows the culture and the system theme.</summary>
    public class LocalizableForm : Form, ILocalizable
    {
        public float dpiX = 96f;
        public bool visualStylesEnabled = Application.RenderWithVisualStyles;

        public virtual void BeforeSetCulture() { }
        public virtual void SetCulture(string culture) { }
        public virtual void AfterSetCulture() { }
        public virtual void OnSystemThemeChanged(bool visualStylesEnabled) { this.visualStylesEnabled = visualStylesEnabled; }
    }

    public class LocalizationManager
    {
        private readonly List<ILocalizable> items = new List<ILocalizable>();
        private readonly string regKey;

        public LocalizationManager(string regKey, string culture)
        {
            this.regKey = regKey;
            CurrentCulture = culture;
        }

        public string CurrentCulture { get; private set; }

        public void Add(ILocalizable item) { if (!items.Contains(item)) items.Add(item); }

        public void WriteCurrentCulture() { new RegistryPropsWriter(regKey).Write(Defs.PN.CurrentCulture.ToString(), CurrentCulture); }

        public void ApplyCultureForAll(string culture)
        {
            CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            foreach (ILocalizable item in items.ToArray())
            {
                LocalizableForm form = item as LocalizableForm;
                if (form != null) form.BeforeSetCulture();
                item.SetCulture(culture);
                if (form != null) form.AfterSetCulture();
            }
        }
    }

    /// <summary>Plain stand-in for the skin loader: two built-in themes, "Standard" and "Flat" (borderless).</summary>
    public class ThemeLoader
    {
        public static readonly string[] Themes = { "Standard", "Flat" };
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public string Name { get; private set; }
        public bool Loaded { get; private set; }
        public bool IsBorderless { get; private set; }

        public void Load(string theme)
        {
            Loaded = Array.IndexOf(Themes, theme) >= 0;
            Name = Loaded ? theme : null;
            IsBorderless = theme == "Flat";
        }

        public string GetProperty(string name) { string value; return properties.TryGetValue(name, out value) ? value : null; }
    }

    public abstract class LayoutAdjusterBase
    {
        protected Form form;
        protected Dictionary<string, int> initialDimensions = new Dictionary<string, int>();
        protected Dictionary<string, Point> initialLocations = new Dictionary<string, Point>();

        public bool Initialized { get; private set; }

        public virtual void Init(Form owner)
        {
            form = owner;
            Initialized = true;
        }

        protected virtual void AdjustOnThemeChange(bool borderless) { }
        public virtual void AdjustOnDpiChange() { }
        public virtual void Adjust(bool borderless, bool themeChanged) { }
        public void Adjust(bool borderless) { Adjust(borderless, false); }
    }

    /// <summary>The framework's main window: settings, start-up, culture, theme and the progress shown in the title.</summary>
    public class DvsMain : LocalizableForm
    {
        public static readonly Logger Log = new Logger();

        protected readonly string appRegKey = @"Software\DVDVideoSoft\FreeVideoToiPhoneConverter";
        protected readonly RegistryKey registry;
        protected readonly PropertyManager propman;
        protected readonly LocalizationManager locMgr;
        protected readonly ThemeLoader themeLoader = new ThemeLoader();
        protected readonly string appAsmName;
        protected readonly string appPersonalProfileDir;
        protected readonly string appRoamingPath;
        protected readonly string[] availableThemes = ThemeLoader.Themes;
        protected readonly string versionStr;
        protected bool isActivated;
        protected bool hasShown;
        protected bool showOfferScreen;
        protected event Action<bool> systemThemeChangedEvent;
        private PropsProvider provider;
        private UIProgressState progressState;

        public DvsMain()
        {
            Assembly asm = GetType().Assembly;
            string appPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            appAsmName = asm.GetName().Name;
            versionStr = asm.GetName().Version.ToString(3);
            appPersonalProfileDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar;
            appRoamingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DVDVideoSoft", appAsmName) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(appRoamingPath);
            registry = Registry.CurrentUser.CreateSubKey(appRegKey);
            propman = new PropertyManager(appPath, appPath + appAsmName + ".exe.config");
            Programs.CompanyRootUrl = propman["CompanyRootUrl"];
            Programs.HelpPageUrl = propman["HelpPageUrl"];
            locMgr = new LocalizationManager(appRegKey, CultureInfo.CurrentUICulture.Name);
            locMgr.Add(this);
        }

        protected PropsProvider GetProvider() { return provider; }

        protected virtual bool CheckForPrerequisites() { return true; }
        protected virtual bool LoadPresets() { return true; }
        public virtual void SetTheme(bool createBackgrounds) { }

        public override void OnSystemThemeChanged(bool visualStylesEnabled)
        {
            base.OnSystemThemeChanged(visualStylesEnabled);
            if (systemThemeChangedEvent != null)
                systemThemeChangedEvent(visualStylesEnabled);
        }

        /// <summary>The framework's start-up: settings, prerequisites, presets, the window's Load, culture, theme.</summary>
        protected override void OnLoad(EventArgs e)
        {
            provider = new PropsProvider(new RegistryPropsReader(appRegKey));
            using (Graphics g = CreateGraphics())
                dpiX = g.DpiX;
            try
            {
                CheckForPrerequisites();
            }
            catch (ModuleMissingException ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }
            if (!LoadPresets())
                Log.Error("Presets are not loaded");
            base.OnLoad(e);
            string culture = provider.GetString(Defs.PN.CurrentCulture);
            locMgr.ApplyCultureForAll(string.IsNullOrEmpty(culture) ? locMgr.CurrentCulture : culture);
            themeLoader.Load(provider.Get(Defs.PN.CurrentTheme, ThemeLoader.Themes[0]));
            OnSystemThemeChanged(Application.RenderWithVisualStyles);
            SystemEvents.UserPreferenceChanged += delegate { OnSystemThemeChanged(Application.RenderWithVisualStyles); };
        }

        protected override void OnShown(EventArgs e)
        {
            hasShown = true;
            base.OnShown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            OnFormClosing(this, e);
        }

        /// <summary>Saves the settings; the offer screen is a stand-in that shows nothing.</summary>
        protected virtual void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (provider != null && !e.Cancel)
                provider.SaveTo(new RegistryPropsWriter(appRegKey));
            if (showOfferScreen)
                Log.Info("Offer screen is not shown");
        }

        protected string GetAppTitleWithVersion()
        {
            object[] product = GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            return (product.Length > 0 ? ((AssemblyProductAttribute)product[0]).Product : appAsmName) + " " + versionStr;
        }

        protected string GetString(StringResources.TM id) { return StringResources.Get(id); }

        protected string GetProfileXmlFileName() { return appAsmName + "Presets.xml"; }

        protected string GetInputFileFilter() { return propman["InputFileFilter"]; }

        protected Form GetMainForm() { return this; }

        protected void BeforeConversion(Form form) { ChangeProgressState(UIProgressState.Normal); }

        protected void ChangeProgressState(UIProgressState state) { progressState = state; }

        /// <summary>Shows the progress in the window's title, as the taskbar would.</summary>
        protected void DisplayProgress(float percent)
        {
            if (progressState != UIProgressState.NoProgress)
                Text = string.Format("{0:0}% - {1}", percent, GetAppTitleWithVersion());
        }

        /// <summary>Stand-in for the update check: the update server is not reached from here.</summary>
        protected void CheckForUpdates(bool silent)
        {
            Log.Info("Update server cannot be reached");
            if (!silent)
                MessageBox.Show(this, StringResources.Get(StringResources.TM.UpdateServerUnreachable), GetAppTitleWithVersion());
        }

        protected void Restart(bool saveState)
        {
            if (saveState && provider != null)
                provider.SaveTo(new RegistryPropsWriter(appRegKey));
            Application.Restart();
        }
    }
}
