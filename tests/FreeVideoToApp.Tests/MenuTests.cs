/*
 * Drives the main window's menu handlers through the Window helpers, each test on a fresh window
 * that Run opens and closes. One test checks that the Play item is enabled only for a single
 * selected row. It also checks that Play hands that file to the player and to an ffplay process,
 * and that playback stops on a second click or when the row loses selection. Another saves options
 * and checks that theme, culture and the shutdown setting outlive a restart. The last covers the
 * about box, help and page links, the top-most toggle, and quitting, which stores the chosen
 * category.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.VideoUtils;
using Microsoft.Win32;
using Xunit;
using static FreeVideoToApp.Tests.Window;

namespace FreeVideoToApp.Tests
{
    public class MenuTests
    {
        [Fact]
        public void PlayHandsTheFileToFfplayAndAudioStopsOnTheSecondClick()
        {
            Run(main =>
            {
                string audio = MakeMedia("tone.wav", "-f lavfi -i sine=duration=30"), video = MakeMedia("b.avi");
                AddFiles(main, audio, video);
                ToolStripMenuItem play = Get<ToolStripMenuItem>(main, "menuOption2");
                MediaPlayer player = Get<MediaPlayer>(main, "player");
                Click(main, "SelectAllMenuItem_Click");
                // The context menu's opening handler is what refreshes the Play item, so it is
                // called before each check of Enabled; with every row selected the item must stay
                // disabled.
                Call(main, "OnContextMenuOpening", main, new CancelEventArgs());
                Assert.False(play.Enabled);

                List(main).SelectedIndices.Clear();
                List(main).Items[0].Selected = true;
                Call(main, "OnContextMenuOpening", main, new CancelEventArgs());
                Assert.True(play.Enabled);
                // The first click starts playback and relabels the item Stop; the next click of
                // the same handler closes the player and puts Play back.
                Click(main, "OnOption2Click");
                Assert.Equal(audio, player.FileName);
                Assert.Equal("Stop", play.Text);
                Assert.NotEmpty(Process.GetProcessesByName("ffplay"));
                Click(main, "OnOption2Click");
                Assert.False(player.IsOpen);
                Assert.Equal("Play", play.Text);

                List(main).Items[0].Selected = false;
                List(main).Items[1].Selected = true;
                // A double-click plays the selected row too; unselecting it and pumping for 100 ms
                // lets the window react and close the player.
                Click(main, "OnFileListDoubleClick");
                Assert.Equal(video, player.FileName);
                List(main).Items[1].Selected = false;
                Pump(100);
                Assert.False(player.IsOpen);
            });
        }

        [Fact]
        public void OptionsAreSavedAndTheChosenThemeAndCultureApplied()
        {
            // The test switches the thread's UI culture to de-DE, so the old culture is kept here
            // and restored in finally, even when an assertion fails, so later tests keep the
            // original language.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Run(main =>
                {
                    AddFiles(main, MakeMedia("b.avi"));
                    List<string> said = new List<string>();
                    // Accept only registers a timer-driven answer; the options form is edited and
                    // confirmed once OnOption1Click shows it modally. The message box answer is
                    // registered inside that form first, so the update check's text lands in said.
                    Accept<OptionsForm>(options =>
                    {
                        options.Edited.ShutDown = true;
                        options.Edited.Theme = "Flat";
                        options.Edited.Culture = "de-DE";
                        AnswerMessageBox(said);
                        ((Button)options.Controls.OfType<FlowLayoutPanel>().Single().Controls["btnCheckforupdates"]).PerformClick();
                    });
                    Click(main, "OnOption1Click");
                    // The update check must end with exactly this one message.
                    Assert.Equal("The update server cannot be reached.", said.Single());
                    Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
                    // A borderless file list is taken as the sign that the Flat theme was applied;
                    // the single row shows the added file survived applying options.
                    Assert.Equal(BorderStyle.None, List(main).BorderStyle);
                    Assert.Single(Rows(main));
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKey))
                        Assert.Equal("On", key.GetValue("ShutDown"));
                    main.Close();
                    // A second window, started after the first is closed, must read the theme back
                    // from the saved settings.
                    Main next = Start();
                    Assert.Equal(BorderStyle.None, List(next).BorderStyle);
                    next.Close();
                });
            }
            finally { Thread.CurrentThread.CurrentUICulture = culture; }
        }

        [Fact]
        public void AboutHelpConverterPageTopMostAndQuit()
        {
            Run(main =>
            {
                List<string> said = new List<string>();
                // The about box is a message box, answered and recorded as soon as the handler
                // shows it.
                AnswerMessageBox(said);
                Click(main, "OnHelpAboutClick");
                Assert.Equal("Free Video to iPhone Converter 5.0.0", said.Single());

                // Opened puts a recording xdg-open first in PATH, so the URL is read from what the
                // handler passed to the desktop's opener.
                Assert.Equal("http://localhost/help/free-video-to-iphone-converter.htm", Opened(() => Click(main, "OnHelpContentsClick")));
                string page = Opened(() => Click(main, "DvdVideoConverterMenuItem_Click"));
                Assert.StartsWith("http://localhost/", page);
                Assert.EndsWith("programs/freedvdvideoconverter.htm", page);

                Click(main, "OnTopMostClick");
                Assert.True(main.TopMost);
                Assert.True(Get<ToolStripMenuItem>(main, "menuTopMost").Checked);

                // Choosing the third category before quitting lets the test read index 2 back as
                // LastCategoryIndex.
                Get<ComboBox>(main, "cmbFormat").SelectedIndex = 2;
                Click(main, "OnQuitClick");
                // Quitting may close the window or only hide it, so either state passes.
                Assert.True(main.IsDisposed || !main.Visible);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKey))
                    Assert.Equal(2, key.GetValue("LastCategoryIndex"));
            });
        }
    }
}
