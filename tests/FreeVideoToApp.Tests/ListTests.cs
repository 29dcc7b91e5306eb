/*
 * Checks how the main window's file list is filled and changed: adding through the open dialog,
 * dropping files, importing an exported list, and moving, removing and clearing rows with the tool
 * buttons. Files go in through the window's own handlers, invoked by name with Click or Call.
 * Dialogs and message boxes are answered before the click that shows them. Rows and List read the
 * list back, and the tests compare full paths in list order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using Xunit;
using static FreeVideoToApp.Tests.Window;

namespace FreeVideoToApp.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Adds the tagged a.mp4 and then b.avi, and returns their paths in that order for
        /// comparing against the rows.
        /// </summary>
        private static string[] AddTwo(Main main)
        {
            string[] files = { TaggedMedia(), MakeMedia("b.avi") };
            AddFiles(main, files);
            return files;
        }

        [Fact]
        public void AddFilesShowsDurationKeepsTracksAndTagsAndNamesTheFilesNotAdded()
        {
            Run(main =>
            {
                string[] files = AddTwo(main);
                Assert.Equal(files, Rows(main));
                // The second column holds the duration, two seconds for the tagged file.
                Assert.Equal("00:00:02", List(main).Items[0].SubItems[1].Text);
                ConversionItem item = (ConversionItem)List(main).Items[0].Tag;
                // The item's track set and tags, read when the file was added, are carried in the
                // row's Tag.
                Assert.Single(((TrackSet)item.TrackSet).Tracks);
                Assert.Equal("Ann", ((ConversionInfo)item.Info).Artist);

                string broken = Path.Combine(Media, "broken.mp4");
                File.WriteAllText(broken, "not a video");
                List<string> said = new List<string>();
                // The dialog returns a file already listed, a file that is not a video and a new
                // one; only the new one should be added, taking the rows from two to three.
                AnswerFileDialog(Get<OpenFileDialog>(main, "openFilesDialog"), files[0], broken, MakeMedia("c.mp4"));
                AnswerMessageBox(said);
                Click(main, "OnInputOpenFileClick");
                Assert.Equal(3, Rows(main).Length);
                // One message names every skipped file, the duplicate with its reason; the added
                // file is not named.
                Assert.Contains("a.mp4 - already in the list", said.Single());
                Assert.Contains("broken.mp4", said.Single());
                Assert.DoesNotContain("c.mp4", said.Single());
            });
        }

        [Fact]
        public void DroppedFilesAreAddedWhenTheDialogFilterTakesThemAndTheColumnNarrows()
        {
            Run(main =>
            {
                string notes = Path.Combine(Media, "notes.txt");
                File.WriteAllText(notes, "text");
                // Fourteen copies of one video, dropped together with a repeat of the first copy
                // and a text file.
                string[] copies = Enumerable.Range(1, 14).Select(i => Path.Combine(Media, "copy" + i + ".avi")).ToArray();
                foreach (string copy in copies) File.Copy(MakeMedia("b.avi"), copy, true);
                int width = List(main).Columns[0].Width;
                DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, copies.Concat(new[] { copies[0], notes }).ToArray()), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                Call(main, "OnFileListDragEnter", main, drop);
                // Drag enter must accept the drop as a copy.
                Assert.Equal(DragDropEffects.Copy, drop.Effect);
                Call(main, "OnFileListDragDrop", main, drop);
                // Only the fourteen distinct videos are added; the repeat and the .txt file are
                // left out.
                Assert.Equal(copies, Rows(main));
                // With the rows added, the first column is expected to be exactly 22 narrower than
                // before the drop.
                Assert.Equal(width - 22, List(main).Columns[0].Width);
            });
        }

        [Fact]
        public void RowsMoveRemoveAndClearWithTheButtonsFollowingTheSelection()
        {
            Run(main =>
            {
                string[] files = AddTwo(main);
                // Pump runs before the button states are read; after adding, the last row counts
                // as selected, so up is enabled and down is not.
                Pump(300);
                Assert.True(Get<Button>(main, "btnTool4").Enabled, "up on the last row");
                Assert.False(Get<Button>(main, "btnTool5").Enabled, "down on the last row");
                // Tool4 moves the selected row up, which reverses the two rows.
                Click(main, "OnTool4Click");
                Assert.Equal(files.Reverse(), Rows(main));
                // Each row's duration cell must sit on the same line as its row after the move,
                // and the row's Tag must move with it.
                Assert.All(List(main).Items.Cast<ListViewItem>(), row => Assert.Equal(row.Bounds.Top, row.SubItems[1].Bounds.Top));
                Assert.Equal(files[1], ((ConversionItem)List(main).Items[0].Tag).FileName);
                // Tool5 moves the row back down.
                Click(main, "OnTool5Click");
                Assert.Equal(files, Rows(main));

                Click(main, "SelectAllMenuItem_Click");
                Assert.Equal(2, List(main).SelectedItems.Count);
                List(main).Items[0].Selected = false;
                // With the first row deselected, Tool2 removes only the selected second row.
                Click(main, "OnTool2Click");
                Assert.Equal(new[] { files[0] }, Rows(main));
                // Tool3 clears the list, after which its own button is disabled.
                Click(main, "OnTool3Click");
                Assert.Empty(Rows(main));
                Pump(300);
                Assert.False(Get<Button>(main, "btnTool3").Enabled);
            });
        }

        [Fact]
        public void ExportedListImportsAgainNamingWhatIsNotAdded()
        {
            Run(main =>
            {
                string[] files = AddTwo(main);
                string list = Path.Combine(Media, "list.txt");
                // The list file is deleted first, so the export writes a new one.
                File.Delete(list);
                AnswerFileDialog(Get<SaveFileDialog>(main, "saveFileDialog"), list);
                Click(main, "OnMenuExportClickedImpl");
                // The export holds one path per line, in list order.
                Assert.Equal(files, File.ReadAllLines(list));

                string broken = Path.Combine(Media, "broken.avi");
                File.WriteAllText(broken, "not a video");
                // Appends a path already listed and a file that is not a video; the import should
                // add neither and name both in one message.
                File.AppendAllText(list, files[0] + "\n" + broken + "\n");
                List<string> said = new List<string>();
                AnswerFileDialog(Get<OpenFileDialog>(main, "openFileDialog"), list);
                AnswerMessageBox(said);
                Click(main, "OnMenuImportClickedImpl");
                Assert.Equal(files, Rows(main));
                Assert.Contains("a.mp4 - already in the list", said.Single());
                Assert.Contains("broken.avi", said.Single());
            });
        }
    }
}
