// Stand-in for the maker's conversion engine DVDVideoSoft.AVConverter and DVDVideoSoft.VideoUtils: it hands
// the real work to ffprobe (probing, tags), ffmpeg (conversion) and ffplay (playing).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.AVConverter
{
    public class ProgressState
    {
        public ProgressState(double value, bool isTotal) { Value = value; IsTotal = isTotal; }
        public double Value { get; private set; }
        public bool IsTotal { get; private set; }
    }

    public class ItemProcessedEventArgs : EventArgs
    {
        public ItemProcessedEventArgs(int index, object state) { Index = index; State = state; }
        public int Index { get; private set; }
        /// <summary>null when the item was converted, else its BasicErrorInfo.</summary>
        public object State { get; private set; }
    }

    public class MediaConvertionException : Exception
    {
        public MediaConvertionException(int code, string message) : base(message) { Code = code; }
        public int Code { get; private set; }
    }

    public class TagsInfo
    {
        public string Artist, Title, Album, Genre, Year, Comment, Track, ArtworkFileName;
    }

    public interface IMediaTagsReader { TagsInfo Read(string fileName); }

    public interface IMediaTagsWriter
    {
        bool Initialized { get; }
        void Init(string key);
        string GetArguments(ConversionInfo info);
    }

    /// <summary>Runs ffprobe and ffmpeg.</summary>
    public static class FFmpeg
    {
        public static Process Start(string program, string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true
            };
            return Process.Start(psi);
        }

        /// <summary>
        /// Runs a program to its end and returns its exit code. Mono may miss the exit of a short-lived child, so once
        /// both pipes are closed a missed exit counts as success when nothing was written to standard error.
        /// </summary>
        public static int Run(string program, string arguments, out string output, out string error)
        {
            Process p = Start(program, arguments);
            System.Threading.Tasks.Task<string> errorText = p.StandardError.ReadToEndAsync();
            output = p.StandardOutput.ReadToEnd();
            error = errorText.Result;
            return p.WaitForExit(5000) ? p.ExitCode : error.Trim().Length > 0 ? 1 : 0;
        }

        /// <summary>ffprobe's flat output as key/value pairs; throws when ffprobe can't read the file.</summary>
        public static Dictionary<string, string> Probe(string fileName, string entries)
        {
            string output, error;
            if (Run("ffprobe", "-v error -of flat " + entries + " " + Quote(fileName), out output, out error) != 0)
                throw new IOException("ffprobe can't read " + fileName + ": " + error.Trim());
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in output.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    values[line.Substring(0, eq)] = line.Substring(eq + 1).Trim().Trim('"');
            }
            return values;
        }

        public static string Quote(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }
    }

    public class MediaTagsReader : IMediaTagsReader
    {
        public TagsInfo Read(string fileName)
        {
            Dictionary<string, string> tags = FFmpeg.Probe(fileName, "-show_entries format_tags");
            Func<string, string> get = name => { string v; return tags.TryGetValue("format.tags." + name, out v) ? v : null; };
            return new TagsInfo
            {
                Artist = get("artist"), Title = get("title"), Album = get("album"), Genre = get("genre"),
                Year = get("date"), Comment = get("comment"), Track = get("track")
            };
        }
    }

    /// <summary>Makes the -metadata arguments with which ffmpeg writes the tags.</summary>
    public class MediaTagsWriter : IMediaTagsWriter
    {
        public bool Initialized { get; private set; }
        public void Init(string key) { Initialized = true; }

        public string GetArguments(ConversionInfo info)
        {
            StringBuilder sb = new StringBuilder();
            string[,] tags = { { "artist", info.Artist }, { "title", info.Title }, { "album", info.Album }, { "genre", info.Genre },
                { "date", info.Year }, { "comment", info.Comment }, { "track", info.Track } };
            for (int i = 0; i < tags.GetLength(0); i++)
                if (!string.IsNullOrEmpty(tags[i, 1]))
                    sb.Append(" -metadata ").Append(tags[i, 0]).Append('=').Append(FFmpeg.Quote(tags[i, 1]));
            return sb.ToString();
        }
    }

    public interface IAVConverter
    {
        void Open(string fileName);
        void Close();
        int FirstVideoTrackIndex { get; }
        object GetAudioTracks();
        void Convert(IList<ConversionItem> items, Preset preset, bool addMp4ForiTunes);
        IList<BasicErrorInfo> ErrorInfos { get; }
        void Cancel();
        object GetCapability();
    }

    /// <summary>Probes with ffprobe; converts with ffmpeg, one item after another, on a background thread.</summary>
    public class AVConverter : IAVConverter
    {
        private readonly Logger log;
        private readonly ManualResetEvent clientReady = new ManualResetEvent(false);
        private Dictionary<string, string> probe;
        private IMediaTagsWriter tagsWriter;
        private string tempPath;
        private volatile bool cancelled;
        private Process ffmpeg;

        public AVConverter(Logger log) { this.log = log; ErrorInfos = new List<BasicErrorInfo>(); }

        public event ProgressChangedEventHandler ProgressChanged;
        public event RunWorkerCompletedEventHandler Complete;
        public event EventHandler<ItemProcessedEventArgs> ItemProcessed;
        public event EventHandler<EventArgs<int>> ProceedToNextItem;

        public IList<BasicErrorInfo> ErrorInfos { get; private set; }

        public void Init(IMediaTagsWriter writer, string key, bool unused) { tagsWriter = writer; }

        public void SetTempPath(string path) { tempPath = path; }

        public void ClientIsReadyToReceiveNotifications(object sender, EventArgs e) { clientReady.Set(); }

        /// <summary>Probes the file; one that ffprobe can't read can't be added.</summary>
        public void Open(string fileName)
        {
            try
            {
                probe = FFmpeg.Probe(fileName, "-show_entries format=duration:stream=codec_type,r_frame_rate:stream_tags=language,title");
            }
            catch (IOException e)
            {
                throw new FileAdditionException(e.Message, FileAdditionException.ErrorTypeEnum.Unknown);
            }
        }

        public void Close() { probe = null; }

        private string Value(string key) { string v; return probe != null && probe.TryGetValue(key, out v) ? v : null; }

        private IEnumerable<int> Streams(string type)
        {
            for (int i = 0; Value("streams.stream." + i + ".codec_type") != null; i++)
                if (Value("streams.stream." + i + ".codec_type") == type)
                    yield return i;
        }

        public double Duration
        {
            get { return double.Parse(Value("format.duration"), CultureInfo.InvariantCulture); }
        }

        public int FirstVideoTrackIndex
        {
            get { foreach (int i in Streams("video")) return i; return -1; }
        }

        public double OriginalFrameRate
        {
            get
            {
                string[] rate = (Value("streams.stream." + FirstVideoTrackIndex + ".r_frame_rate") ?? "0/1").Split('/');
                return double.Parse(rate[0], CultureInfo.InvariantCulture) / double.Parse(rate[1], CultureInfo.InvariantCulture);
            }
        }

        public object GetAudioTracks()
        {
            TrackSet set = new TrackSet();
            foreach (int i in Streams("audio"))
            {
                string name = string.Format("Track {0}", set.Tracks.Count + 1);
                foreach (string tag in new[] { "title", "language" })
                    if (Value("streams.stream." + i + ".tags." + tag) != null)
                        name += " (" + Value("streams.stream." + i + ".tags." + tag) + ")";
                set.Tracks.Add(new TrackSet.BasicTrackInfo { Name = name, InternalIndex = set.Tracks.Count });
            }
            return set;
        }

        /// <summary>The encoders this ffmpeg has.</summary>
        public object GetCapability()
        {
            string output, error;
            FFmpeg.Run("ffmpeg", "-hide_banner -encoders", out output, out error);
            List<string> encoders = new List<string>();
            foreach (Match m in Regex.Matches(output, @"^ [VAS][\.A-Z]{5} (\S+)", RegexOptions.Multiline))
                encoders.Add(m.Groups[1].Value);
            return encoders;
        }

        public void Cancel()
        {
            cancelled = true;
            try { if (ffmpeg != null && !ffmpeg.HasExited) ffmpeg.Kill(); } catch (InvalidOperationException) { }
        }

        public void Convert(IList<ConversionItem> items, Preset preset, bool addMp4ForiTunes)
        {
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            cancelled = false;
            ErrorInfos = new List<BasicErrorInfo>();
            log.Debug("Convert " + items.Count + " item(s), iTunes playlist: " + addMp4ForiTunes);
            Thread worker = new Thread(() =>
            {
                clientReady.WaitOne(10000);
                for (int i = 0; i < items.Count && !cancelled; i++)
                {
                    int index = i;
                    context.Send(_ => { if (ProceedToNextItem != null) ProceedToNextItem(this, new EventArgs<int>(index)); }, null);
                    BasicErrorInfo error = ConvertItem(items[i], preset, (itemPercent, total) => context.Send(_ =>
                    {
                        if (ProgressChanged == null) return;
                        ProgressChanged(this, new ProgressChangedEventArgs(itemPercent, new ProgressState(itemPercent, false)));
                        ProgressChanged(this, new ProgressChangedEventArgs(total, new ProgressState(total, true)));
                    }, null), index, items.Count);
                    if (cancelled)
                    {
                        // The stopped item's output is unfinished: it goes.
                        File.Delete(items[i].OutFileName);
                        break;
                    }
                    ErrorInfos.Add(error);
                    context.Send(_ => { if (ItemProcessed != null) ItemProcessed(this, new ItemProcessedEventArgs(index, error)); }, null);
                }
                context.Send(_ => { if (Complete != null) Complete(this, new RunWorkerCompletedEventArgs(null, null, cancelled)); }, null);
            });
            worker.IsBackground = true;
            worker.Start();
        }

        private BasicErrorInfo ConvertItem(ConversionItem item, Preset preset, Action<int, int> progress, int index, int count)
        {
            ConversionInfo info = item.Info as ConversionInfo;
            StringBuilder args = new StringBuilder("-y -hide_banner -nostdin -i ").Append(FFmpeg.Quote(item.FileName));
            if (!string.IsNullOrEmpty(preset.VideoCodec) && info.SelectedVideoTrackId >= 0)
            {
                args.Append(" -map 0:v:0 -c:v ").Append(preset.VideoCodec)
                    .Append(" -vf scale=").Append(preset.VideoWidth).Append(':').Append(preset.VideoHeight).Append(",setsar=1 -pix_fmt yuv420p");
                if (!string.IsNullOrEmpty(preset.VideoBitrate)) args.Append(" -b:v ").Append(preset.VideoBitrate);
                if (!string.IsNullOrEmpty(preset.FrameRate)) args.Append(" -r ").Append(preset.FrameRate);
            }
            else
                args.Append(" -vn");
            if (info.SelectedAudioTrackIds.Length > 0)
            {
                args.Append(" -map 0:a:").Append(info.SelectedAudioTrackIds[0]).Append(" -c:a ").Append(preset.AudioCodec);
                if (!string.IsNullOrEmpty(preset.AudioBitrate)) args.Append(" -b:a ").Append(preset.AudioBitrate);
            }
            if (tagsWriter != null && VideoDefs.IsTaggableFormat(item.OutFileName))
                args.Append(tagsWriter.GetArguments(info));
            args.Append(' ').Append(FFmpeg.Quote(item.OutFileName));
            log.Info("ffmpeg " + args);

            Directory.CreateDirectory(Path.GetDirectoryName(item.OutFileName));
            ffmpeg = FFmpeg.Start("ffmpeg", args.ToString());
            ffmpeg.StandardOutput.ReadToEndAsync();
            StringBuilder errors = new StringBuilder();
            string line;
            while ((line = ffmpeg.StandardError.ReadLine()) != null)
            {
                Match m = Regex.Match(line, @"time=(\d+):(\d+):(\d+(\.\d+)?)");
                if (m.Success && info.Duration > 0)
                {
                    double seconds = int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60 + double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
                    int percent = (int)Math.Min(100, seconds * 100 / info.Duration);
                    progress(percent, (index * 100 + percent) / count);
                }
                else
                    errors.AppendLine(line);
            }
            // Mono may miss the exit of a child: then the output file tells.
            if (ffmpeg.WaitForExit(5000) ? ffmpeg.ExitCode == 0 : File.Exists(item.OutFileName))
            {
                progress(100, (index + 1) * 100 / count);
                return null;
            }
            string text = errors.ToString();
            VideoDefs.DVSConverterError code = text.Contains("Unknown encoder") || text.Contains("Error selecting an encoder")
                ? VideoDefs.DVSConverterError.INVALID_PRESET : VideoDefs.DVSConverterError.CONVERSION_FAILED;
            log.Error("ffmpeg failed on " + item.FileName + ": " + text);
            return new BasicErrorInfo(new MediaConvertionException((int)code, text));
        }
    }
}

namespace DVDVideoSoft.VideoUtils
{
    using DVDVideoSoft.AVConverter;

    public static class VideoFunctions
    {
        /// <summary>True when ffmpeg and ffprobe, which do the conversion, can be run.</summary>
        public static bool CheckForAVConverter()
        {
            foreach (string program in new[] { "ffmpeg", "ffprobe" })
            {
                try
                {
                    string output, error;
                    if (FFmpeg.Run(program, "-version", out output, out error) != 0) return false;
                }
                catch (Win32Exception)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>The player: it hands the file to ffplay.</summary>
    public class MediaPlayer
    {
        private Process ffplay;

        public string FileName { get; private set; }
        public bool IsOpen { get { return FileName != null; } }

        public void Open(string fileName)
        {
            FileName = File.Exists(fileName) ? fileName : null;
        }

        public void Play(bool loop)
        {
            ffplay = FFmpeg.Start("ffplay", "-hide_banner -loglevel error -autoexit " + (loop ? "-loop 0 " : "") + FFmpeg.Quote(FileName));
            ffplay.StandardOutput.ReadToEndAsync();
            ffplay.StandardError.ReadToEndAsync();
        }

        public void Close()
        {
            try { if (ffplay != null && !ffplay.HasExited) ffplay.Kill(); } catch (InvalidOperationException) { }
            ffplay = null;
            FileName = null;
        }
    }
}
