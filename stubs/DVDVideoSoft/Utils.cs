// Stand-in for the maker's DVDVideoSoft.Utils and DVDVideoSoft.Resources libraries.
// Plain stand-ins here: Functions.Shutdown (logs the request, shuts nothing down), iTunesHelper (no iTunes
// here) and Programs, whose company and help addresses come from the program's settings.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Media;
using Microsoft.Win32;

namespace DVDVideoSoft.Resources
{
    public static class StringResources
    {
        public enum TM { ComposeName_Caption, UpdateServerUnreachable }

        public static string Get(TM id)
        {
            return id == TM.ComposeName_Caption ? "Output file name format" : "The update server cannot be reached.";
        }
    }
}

namespace DVDVideoSoft.Utils
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; private set; }
    }

    public static class RegistryExtensions
    {
        /// <summary>Sets a value, logging instead of throwing when the key can't be written.</summary>
        public static void SetValueSafe(this RegistryKey key, string name, object value)
        {
            try
            {
                key.SetValue(name, value);
                key.Flush();
            }
            catch (Exception e)
            {
                Trace.WriteLine("ERROR Can't write registry value " + name + ": " + e.Message);
            }
        }
    }

    public static class FormattingFunctions
    {
        public static bool IsTrueValue(string value)
        {
            return value != null && Array.IndexOf(new[] { "true", "1", "yes", "on" }, value.Trim().ToLowerInvariant()) >= 0;
        }

        public static bool IsFalseValue(string value)
        {
            return value != null && Array.IndexOf(new[] { "false", "0", "no", "off" }, value.Trim().ToLowerInvariant()) >= 0;
        }
    }

    public static class FileUtils
    {
        public static string MakeSafeName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        /// <summary>Appends " (n)" before the extension, with the first n whose file does not exist.</summary>
        public static string AppendIndexToFileName(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);
            string result;
            int index = 1;
            do
            {
                result = Path.Combine(dir, string.Format("{0} ({1}){2}", name, index++, ext));
            }
            while (File.Exists(result));
            return result;
        }

        public static bool CreateDirectoryWithAlternate(string path, string alternate)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("ERROR Can't create " + path + ", " + alternate + " is the alternate: " + e.Message);
                return false;
            }
        }

        /// <summary>Hands the folder to the desktop's opener, where one is installed.</summary>
        public static void OpenDirectory(string path)
        {
            string opener = FindInPath("xdg-open");
            if (opener != null)
                Process.Start(opener, "\"" + path + "\"");
            else
                Trace.WriteLine("INFO No opener for " + path);
        }

        public static string FindInPath(string program)
        {
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                if (dir.Length > 0 && File.Exists(Path.Combine(dir, program)))
                    return Path.Combine(dir, program);
            return null;
        }
    }

    public static class VideoDefs
    {
        public enum Format { MP4, M4V, MOV }
        public enum DVSConverterError { NO_ERROR, INVALID_PRESET, CONVERSION_FAILED }

        private static readonly string[] VideoExts = { ".avi", ".mp4", ".m4v", ".mov", ".mkv", ".wmv", ".flv", ".mpg", ".mpeg", ".3gp", ".webm", ".ts", ".vob" };
        private static readonly string[] TaggableExts = { ".mp4", ".m4v", ".m4a", ".mov", ".mp3", ".3gp" };

        public static string AllVideoFormatsFileDialogFilter
        {
            get
            {
                List<string> masks = new List<string>();
                foreach (string ext in VideoExts) masks.Add("*" + ext);
                foreach (string ext in AudioFormat.Exts) masks.Add("*" + ext);
                return "Video and audio files|" + string.Join(";", masks) + "|All files|*.*";
            }
        }

        public static string GetFormatExt(Format format) { return "." + format.ToString().ToLowerInvariant(); }
        public static bool IsVideoFormat(string fileName) { return Array.IndexOf(VideoExts, Path.GetExtension(fileName).ToLowerInvariant()) >= 0; }
        public static bool IsTaggableFormat(string fileName) { return Array.IndexOf(TaggableExts, Path.GetExtension(fileName).ToLowerInvariant()) >= 0; }
    }

    public static class AudioFormat
    {
        public enum ID { MP3, M4A, AAC, WAV, OGG }
        internal static readonly string[] Exts = { ".mp3", ".m4a", ".aac", ".wav", ".ogg", ".flac", ".wma" };

        public static string GetFormatExt(ID id) { return "." + id.ToString().ToLowerInvariant(); }
        public static bool IsPlayable(string fileName)
        {
            return VideoDefs.IsVideoFormat(fileName) || Array.IndexOf(Exts, Path.GetExtension(fileName).ToLowerInvariant()) >= 0;
        }
    }

    public static class GraphicsUtils
    {
        public static Bitmap GetBitmapClip(Bitmap source, int x, int y, int width, int height)
        {
            if (source == null || width <= 0 || height <= 0)
                return null;
            Rectangle rect = Rectangle.Intersect(new Rectangle(x, y, width, height), new Rectangle(Point.Empty, source.Size));
            return rect.IsEmpty ? null : source.Clone(rect, source.PixelFormat);
        }
    }

    public static class Functions
    {
        public enum FinishSound { Success, Stopped }

        public static void PlayFinishSound(FinishSound sound)
        {
            (sound == FinishSound.Success ? SystemSounds.Asterisk : SystemSounds.Hand).Play();
        }

        /// <summary>Stand-in: records the shut-down request in the log; nothing is shut down.</summary>
        public static void Shutdown(bool force, bool powerOff)
        {
            Trace.WriteLine(string.Format("INFO Shutdown requested (force: {0}, power off: {1})", force, powerOff));
        }
    }

    public static class iTunesHelper
    {
        /// <summary>Stand-in: there is no iTunes here.</summary>
        public static bool IsITtunesInstalled { get { return false; } }
    }

    public static class LocaleUtils
    {
        /// <summary>The site's language folder for a culture; English has none.</summary>
        public static string GetDvsLocaleId(string cultureName, bool withDefault)
        {
            string lang = cultureName.Split('-')[0].ToLowerInvariant();
            return (lang == "en" || lang == "") && !withDefault ? "" : (lang == "" ? "en" : lang) + "/";
        }
    }

    /// <summary>The maker's other programs and its web addresses, which come from the program's settings.</summary>
    public static class Programs
    {
        public enum ID { FreeDVDVideoConverter }

        public static string CompanyRootUrl { get; set; }
        public static string HelpPageUrl { get; set; }

        public static string GetAppPath(string callerAsmName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FreeDVDVideoConverter.exe");
        }

        public static string GetProgramPageUrlSubstring(ID id) { return "programs/" + id.ToString().ToLowerInvariant() + ".htm"; }
    }
}
