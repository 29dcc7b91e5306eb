/*
 * Runs every window and its handlers in order on one background STA thread, because WinForms
 * controls belong to the thread that created them. Run queues a test body there, blocks the xUnit
 * thread until it ends and rethrows any failure; parallel runs are off because all tests share
 * this thread, the registry key and the media folder. Call, Click and Get reach private handlers
 * and controls by reflection. Modal dialogs, which block the thread, are answered by timers that
 * tick inside their message loop. ffmpeg and ffprobe make and inspect media, and a recording
 * xdg-open script captures what gets opened.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreeVideoToApp.Tests
{
    /// <summary>Runs the window on one UI thread, drives its handlers and answers its dialogs.</summary>
    public static class Window
    {
        /// <summary>
        /// Settings live under this key in HKEY_CURRENT_USER; Reset deletes it for a fresh start
        /// and tests read stored values from it.
        /// </summary>
        public const string RegKey = @"Software\DVDVideoSoft\FreeVideoToiPhoneConverter";
        /// <summary>
        /// Matches private, public, instance and static members, so handlers and fields are found
        /// whatever their visibility.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Work for the UI thread: added from any thread, run in order by the single thread started
        /// in the static constructor.
        /// </summary>
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public static readonly string Media = Path.Combine(Path.GetTempPath(), "fvtapp-tests");
        public static readonly string UserPresets = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DVDVideoSoft", "FreeVideoToApp", "FreeVideoToAppPresets.xml");

        static Window()
        {
            // The consuming loop never ends while the queue is open, so the thread is a background
            // thread to let the test process exit; it is STA because WinForms and its dialogs need
            // that.
            Thread thread = new Thread(() => { foreach (Action action in queue.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Directory.CreateDirectory(Media);
            // The dummy SDL audio driver lets ffplay play without a sound device.
            Environment.SetEnvironmentVariable("SDL_AUDIODRIVER", "dummy");
        }

        /// <summary>Runs the test's body on the UI thread, starting from fresh settings.</summary>
        public static void Run(Action<Main> body, bool keepSettings = false)
        {
            // error and done are captured by the queued lambda: the UI thread sets them and this
            // thread reads them after WaitOne.
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            queue.Add(() =>
            {
                Main main = null;
                try
                {
                    // Tests that seed the registry or preset file first pass keepSettings so their
                    // setup is not wiped.
                    if (!keepSettings)
                        Reset();
                    main = Start();
                    body(main);
                }
                catch (Exception e) { error = e; }
                finally
                {
                    // The window is closed and disposed even when the body failed, unless the body
                    // already disposed it, so no form is left for the next test.
                    if (main != null && !main.IsDisposed) { main.Close(); main.Dispose(); }
                    done.Set();
                }
            });
            // Waits up to 300000 ms, five minutes; a timeout fails the test while the body may
            // still be running on the UI thread.
            Assert.True(done.WaitOne(300000), "the window did not finish in time");
            // Rethrowing through ExceptionDispatchInfo keeps the stack trace recorded on the UI
            // thread.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static void Reset()
        {
            // false makes a missing key no error.
            Registry.CurrentUser.DeleteSubKeyTree(RegKey, false);
            if (File.Exists(UserPresets)) File.Delete(UserPresets);
            // Mono's file dialog opens in the folder it remembers (~/.mono/mwf_config), which may be gone: point it at the media folder
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig")?.GetMethod("SetValue", Any)?.Invoke(null, new object[] { "FileDialog", "LastFolder", Media });
        }

        public static Main Start()
        {
            Main main = new Main();
            main.Show();
            // 300 ms of pumping lets the messages queued by Show run before the test touches the
            // window.
            Pump(300);
            return main;
        }

        public static void Pump(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The do-while pumps at least once even for 0 ms; DoEvents runs pending messages,
            // timer ticks included, on this thread.
            do { Application.DoEvents(); Thread.Sleep(10); } while (watch.ElapsedMilliseconds < ms);
        }

        public static void PumpUntil(Func<bool> condition, int ms = 60000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked once more after the loop, so a late success still passes
            // and a timeout fails with a message.
            while (!condition() && watch.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(condition(), "condition not met in time");
        }

        public static object Call(object target, string name, params object[] args)
        {
            // Takes the first method with the given name and argument count, so handlers are found
            // by those alone. Invoke wraps the target's exception, so the inner one is rethrown
            // with its own stack.
            try { return target.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        /// <summary>Calls a handler as a click on it would.</summary>
        public static void Click(Main main, string handler) { Call(main, handler, main, EventArgs.Empty); Pump(50); }

        public static T Get<T>(object target, string name)
        {
            Type type = target.GetType();
            // A field is tried first, then a property of that name; if neither exists GetProperty
            // returns null and the call throws.
            FieldInfo field = type.GetField(name, Any);
            return (T)(field != null ? field.GetValue(target) : type.GetProperty(name, Any).GetValue(target));
        }

        public static ListView List(Main main) { return Get<ListView>(main, "fileList"); }
        /// <summary>
        /// Gives each list item's text, in list order.
        /// </summary>
        public static string[] Rows(Main main) { return List(main).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }

        /// <summary>Types a folder in the output box and leaves it.</summary>
        public static void TypeOutputFolder(Main main, string text)
        {
            TextBox box = Get<TextBox>(main, "txtOutputDir");
            box.Text = text;
            // KeyDown with A goes to the window's handler, then Leave is raised on the box itself,
            // as typing and tabbing away would.
            Call(main, "OnOutputDirKeyDown", box, new KeyEventArgs(Keys.A));
            Call(box, "OnLeave", EventArgs.Empty);
        }

        /// <summary>Adds files through the toolbar's Add button and its file dialog.</summary>
        public static void AddFiles(Main main, params string[] paths)
        {
            // The answer must be registered before the click, because the handler blocks in the
            // modal dialog until a timer tick answers it.
            AnswerFileDialog(Get<OpenFileDialog>(main, "openFilesDialog"), paths);
            Click(main, "OnTool1Click");
        }

        /// <summary>Types a new, empty output folder under the test media folder.</summary>
        public static string NewOutputFolder(Main main, string name)
        {
            string folder = Path.Combine(Media, name);
            // Deleting the folder first lets the test see the window create it.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            TypeOutputFolder(main, folder);
            return folder;
        }

        /// <summary>Answers the next dialog of type T: edits it, then clicks its OK button.</summary>
        public static void Accept<T>(Action<T> edit) where T : Form
        {
            Answer(form =>
            {
                T dialog = form as T;
                // Forms of other types are left alone and the timer keeps waiting.
                if (dialog == null) return false;
                edit(dialog);
                ((Button)dialog.AcceptButton).PerformClick();
                return true;
            });
        }

        /// <summary>Answers the next modal form that the handler opens; returns what it said.</summary>
        public static void Answer(Func<Form, bool> answer)
        {
            // A WinForms timer ticks on the UI thread even while a modal dialog runs its own
            // message loop, which is how a dialog gets answered although the thread sits in
            // ShowDialog. Every 100 ms it offers each open, visible, modal form to answer until
            // one is accepted, then stops and disposes itself, so each call answers one form.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // OpenForms is copied because answering may close a form and change the
                // collection.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    if (form.Visible && form.Modal && answer(form))
                    {
                        timer.Stop();
                        timer.Dispose();
                        return;
                    }
            };
            timer.Start();
        }

        /// <summary>Answers a message box; its text goes to the list.</summary>
        public static void AnswerMessageBox(List<string> texts)
        {
            Answer(form =>
            {
                // Forms without a private msgbox_text field are not taken as message boxes and are
                // passed over.
                FieldInfo text = form.GetType().GetField("msgbox_text", Any);
                if (text == null) return false;
                texts.Add((string)text.GetValue(form));
                form.Close();
                return true;
            });
        }

        /// <summary>Chooses files in a file dialog as the user would: names typed, Open clicked.</summary>
        public static void AnswerFileDialog(FileDialog dialog, params string[] paths)
        {
            Answer(form =>
            {
                // The dialog's form is matched by its full type name; the text goes into the
                // dialog's file name box, several paths each quoted and joined by spaces, then its
                // Open button is clicked.
                if (form.GetType().FullName != "System.Windows.Forms.CommonDialog+DialogForm") return false;
                typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog).GetType().GetProperty("Text").SetValue(typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog),
                    paths.Length == 1 ? paths[0] : string.Join(" ", paths.Select(p => "\"" + p + "\"")));
                ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
                return true;
            });
        }

        /// <summary>What the action handed to the desktop's opener (a recording xdg-open put first in PATH).</summary>
        public static string Opened(Action action)
        {
            // The script writes its first argument and a newline to opened.txt; putting its folder
            // first in PATH makes it the xdg-open that child processes find.
            string bin = Path.Combine(Media, "bin"), opened = Path.Combine(Media, "opened.txt");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit(5000);
            // An old record is removed so the wait only sees this action's output.
            File.Delete(opened);
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is restored in finally even if the action or the wait fails.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            try
            {
                action();
                // The trailing newline marks a finished write, so a half-written file is not read.
                PumpUntil(() => File.Exists(opened) && File.ReadAllText(opened).EndsWith("\n"), 5000);
                return File.ReadAllText(opened).Trim();
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
        }

        /// <summary>A video with artist and title tags.</summary>
        public static string TaggedMedia()
        {
            return MakeMedia("a.mp4", "-f lavfi -i testsrc=size=320x240:rate=25:duration=2 -f lavfi -i sine=duration=2 -c:v mpeg4 -c:a aac -metadata artist=Ann -metadata title=Song");
        }

        /// <summary>A medium made by ffmpeg from lavfi sources.</summary>
        public static string MakeMedia(string name, string args = "-f lavfi -i testsrc=size=320x240:rate=25:duration=2 -f lavfi -i sine=frequency=440:duration=2 -c:v mpeg4 -c:a mp2")
        {
            // Files are made once per name and kept in Media, so later calls with the same name
            // reuse the file whatever args they pass.
            string path = Path.Combine(Media, name);
            if (!File.Exists(path))
            {
                // ffmpeg gets up to 60 s; -y overwrites, and only the file's existence is checked
                // afterwards.
                Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + args + " \"" + path + "\"") { UseShellExecute = false }).WaitForExit(60000);
                Assert.True(File.Exists(path));
            }
            return path;
        }

        public static string Probe(string path, string entries)
        {
            // -of csv=p=0 prints the requested values without section names; entries holds the
            // ffprobe options that choose them, and the trimmed output is returned.
            Process p = Process.Start(new ProcessStartInfo("ffprobe", "-v error -of csv=p=0 " + entries + " \"" + path + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            return p.StandardOutput.ReadToEnd().Trim();
        }
    }
}
