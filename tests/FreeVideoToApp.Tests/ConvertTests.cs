/*
 * Drives the main window through whole conversions and checks what comes out. Each test makes
 * source media, sets an output folder and adds the files through Prepare, and clicks Convert. It
 * then reads the progress window's lines, probes the output files or searches the trace log. Form
 * handlers passed to Answer or Accept are set up before the click that opens the form, and each
 * returns false for forms it does not handle. Two tests call Reset and write a preset file or a
 * registry value before Run, and pass keepSettings: true to that Run.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;
using Microsoft.Win32;
using Xunit;
using static FreeVideoToApp.Tests.Window;

namespace FreeVideoToApp.Tests
{
    public class ConvertTests
    {
        /// <summary>
        /// Collects every message written to the trace, with or without a line end, into All, so
        /// the shutdown test can search the log after the window has gone.
        /// </summary>
        private class Lines : TraceListener
        {
            public readonly List<string> All = new List<string>();
            public override void Write(string message) { All.Add(message); }
            public override void WriteLine(string message) { All.Add(message); }
        }

        /// <summary>
        /// The output folder is made before the files are added, and its path is returned so tests
        /// can look for outputs named after the sources.
        /// </summary>
        private static string Prepare(Main main, string name, params string[] files)
        {
            string outDir = NewOutputFolder(main, name);
            AddFiles(main, files);
            return outDir;
        }

        /// <summary>Clicks Convert; the progress window's lines at the end are returned and the window closed, by its button or its title bar.</summary>
        private static List<ProcessingString> Convert(Main main, bool closeWindow = false)
        {
            // Stays null if the handler never sees a progress window in Completed mode.
            List<ProcessingString> report = null;
            Answer(form =>
            {
                FormProgress progress = form as FormProgress;
                // Returning false passes over other forms and over a progress window that has not
                // yet reached Completed mode.
                if (progress == null || progress.DisplayMode != ProgressDisplayMode.Completed) return false;
                // The lines are copied into a new list before the window is closed, so the report
                // no longer depends on the window.
                report = progress.ProcessStrings.ToList();
                // closeWindow picks Close, as the title bar's close box would, instead of the
                // accept button; the failure test uses both ways and expects the same result.
                if (closeWindow) progress.Close(); else ((Button)progress.AcceptButton).PerformClick();
                return true;
            });
            Click(main, "OnConvertClick");
            return report;
        }

        [Fact]
        public void ConvertMakesIPhoneFilesAndReportsEachItem()
        {
            Run(main =>
            {
                string outDir = Prepare(main, "converted", MakeMedia("b.avi"), MakeMedia("c.mp4"));
                List<ProcessingString> report = Convert(main);
                // Expected report: one line per source, which is its full path, in the order
                // added, then the summary line.
                Assert.Equal(new[] { MakeMedia("b.avi"), MakeMedia("c.mp4"), "Conversion completed successfully." }, report.Select(s => s.Text));
                // Both sources, .avi and .mp4, come out as .mp4 named after the source, and Probe
                // lists the first video stream's codec, width and height, here h264 at 480 by 320.
                foreach (string output in new[] { "b.mp4", "c.mp4" })
                    Assert.Equal("h264,480,320", Probe(Path.Combine(outDir, output), "-select_streams v:0 -show_entries stream=codec_name,width,height"));
            });
        }

        [Fact]
        public void AnItemThatFailsIsShownInTheErrorColourAndTheReportSaysNoneConverted()
        {
            Reset();
            // The only user preset, which is also the default category, names a video codec that
            // does not exist, so the item should fail.
            File.WriteAllText(UserPresets, "<Presets DefaultCategory=\"Bad\"><Preset Name=\"Bad\" Category=\"Bad\" Extension=\".mp4\" VideoWidth=\"320\" VideoHeight=\"240\" VideoCodec=\"nosuchcodec\" AudioCodec=\"aac\" /></Presets>");
            Run(main =>
            {
                Prepare(main, "failed", MakeMedia("b.avi"));
                List<ProcessingString> report = Convert(main, closeWindow: true);
                // The failed item's line is its path followed by the reason, and it is coloured
                // red.
                Assert.Equal(MakeMedia("b.avi") + " (invalid preset)", report[0].Text);
                Assert.Equal(System.Drawing.Color.Red, report[0].Color);
                Assert.Equal("No files were converted.", report.Last().Text);
                // Converting again after closing the window by its title bar must give the same
                // lines, this time closing it with the accept button.
                Assert.Equal(report.Select(s => s.Text), Convert(main).Select(s => s.Text));
            }, keepSettings: true);
        }

        [Fact]
        public void StopEndsTheRunAsCancelled()
        {
            Run(main =>
            {
                // Sixty seconds of 640x480 video with sound, long enough for the run to be stopped
                // part way.
                string source = MakeMedia("long.mp4", "-f lavfi -i testsrc=size=640x480:rate=30:duration=60 -f lavfi -i sine=duration=60 -c:v mpeg4 -c:a aac");
                string outDir = Prepare(main, "stopped", source);
                Get<ComboBox>(main, "cmbProfile").SelectedIndex = 1;
                FormProgress shown = null;
                Answer(form =>
                {
                    shown = form as FormProgress;
                    // Waits until the progress value reaches 2 before clicking the accept button,
                    // which during a run is expected to stop it.
                    if (shown == null || shown.Progress < 2) return false;
                    ((Button)shown.AcceptButton).PerformClick();
                    return true;
                });
                Stopwatch watch = Stopwatch.StartNew();
                Click(main, "OnConvertClick");
                // Stopping must end the run well before a full conversion would finish; the limit
                // is 20000 ms.
                Assert.True(watch.ElapsedMilliseconds < 20000);
                Assert.False(shown.Visible);
                // A stopped run is expected to leave the progress window hidden, with no report
                // lines and no partial output file.
                Assert.Empty(shown.ProcessStrings);
                Assert.False(File.Exists(Path.Combine(outDir, "long.mp4")), "the stopped item's output is left behind");

                // The second run is ended by closing the window at the same point, and is expected
                // to leave no output either.
                Answer(form =>
                {
                    shown = form as FormProgress;
                    if (shown == null || shown.Progress < 2) return false;
                    shown.Close();
                    return true;
                });
                Click(main, "OnConvertClick");
                Assert.False(shown.Visible);
                Assert.False(File.Exists(Path.Combine(outDir, "long.mp4")), "closing the window does not stop the run");
            });
        }

        [Fact]
        public void EditedTagsAreWrittenIntoTheOutput()
        {
            Run(main =>
            {
                string outDir = Prepare(main, "tagged", TaggedMedia());
                string title = null;
                Accept<TagsForm>(form =>
                {
                    // The grid's first selected object is taken as the item's ConversionInfo; the
                    // title it shows is kept for the check below, and the artist is changed.
                    ConversionInfo tags = (ConversionInfo)((PropertyGrid)form.Controls["grid"]).SelectedObjects[0];
                    title = tags.Title;
                    tags.Artist = "Bob";
                });
                Click(main, "OnAction2Click");
                Assert.Equal("Song", title);
                Convert(main);
                // The edited artist and the untouched title must both reach the output's format
                // tags.
                Assert.Equal("Bob", Probe(Path.Combine(outDir, "a.mp4"), "-show_entries format_tags=artist"));
                Assert.Equal("Song", Probe(Path.Combine(outDir, "a.mp4"), "-show_entries format_tags=title"));
            });
        }

        [Fact]
        public void ChosenAudioTrackIsTheOneConverted()
        {
            Run(main =>
            {
                // Two audio streams told apart by sample rate, 44100 Hz first and 22050 Hz second,
                // beside the video.
                string source = MakeMedia("tracks.mkv", "-f lavfi -i testsrc=size=320x240:rate=25:duration=2 -f lavfi -i sine=duration=2:sample_rate=44100 -f lavfi -i sine=duration=2:sample_rate=22050 -map 0 -map 1 -map 2 -c:v mpeg4 -c:a aac");
                string outDir = Prepare(main, "tracks", source);
                // The track menu is expected to be filled when the context menu opens, so it is
                // opened again after the choice to read the new check marks.
                Call(main, "OnContextMenuOpening", main, new CancelEventArgs());
                ToolStripMenuItem tracks = Get<ToolStripMenuItem>(main, "menuAudioTrack");
                // The first track is checked before any choice is made.
                Assert.Equal(new[] { true, false }, tracks.DropDownItems.Cast<ToolStripMenuItem>().Select(i => i.Checked));
                tracks.DropDownItems[1].PerformClick();
                Call(main, "OnContextMenuOpening", main, new CancelEventArgs());
                Assert.True(((ToolStripMenuItem)tracks.DropDownItems[1]).Checked);
                Convert(main);
                // A 22050 Hz audio stream in the output shows that the second track was converted
                // and not the first.
                Assert.Equal("22050", Probe(Path.Combine(outDir, "tracks.mp4"), "-select_streams a -show_entries stream=sample_rate"));
            });
        }

        [Fact]
        public void WithShutDownOnTheRequestIsLoggedAndTheWindowCloses()
        {
            Reset();
            // The ShutDown setting is turned on in the registry after Reset and before Run.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey))
                key.SetValue("ShutDown", "On");
            Lines lines = new Lines();
            // The listener is removed in finally, so a failing run does not leave it attached to
            // the shared Trace.Listeners.
            Trace.Listeners.Add(lines);
            try
            {
                Run(main =>
                {
                    Prepare(main, "shutdown", MakeMedia("b.avi"));
                    Click(main, "OnConvertClick");
                    // No progress window is answered here; the test only waits, up to 5000, for
                    // the main window to close or hide.
                    PumpUntil(() => main.IsDisposed || !main.Visible, 5000);
                }, keepSettings: true);
            }
            finally { Trace.Listeners.Remove(lines); }
            Assert.Contains(lines.All, l => l.Contains("Extender action: OnAllItemsComplete"));
            Assert.Contains(lines.All, l => l.Contains("Extender action: PostConvert"));
            Assert.Contains(lines.All, l => l.Contains("Shutdown requested"));
        }
    }
}
