/*
 * Drives the rename, jump list and help dialogs. A modal dialog is answered through Viewer.Answer;
 * a dialog shown without a modal loop is worked by clicking its buttons, looked up by control
 * name. Jump list tests point Context.AppPath at the temporary folder, so emi2.dat is written and
 * read there.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Emi2.Tests
{
    /// <summary>The jobs that go through a dialog: rename, the jump list and help.</summary>
    public class DialogTests
    {
        /// <summary>
        /// Queues the answer first because RenameItem opens the dialog modally and blocks. The
        /// timer's tick then runs inside that dialog's loop, writes name into its filename field
        /// and returns OK.
        /// </summary>
        static void Rename(Viewer v, string name)
        {
            Viewer.Answer(f =>
            {
                ((FilenameDialog)f).filename = name;
                f.DialogResult = DialogResult.OK;
            });
            v.Service.RenameItem(v.List, v.Picture, "");
        }

        [Fact]
        public void Rename_MovesTheFileOrFolderAndItsMarks()
        {
            using (var v = new Viewer("s/x.png", "a.png", "b.png"))
            {
                v.Mark("", "bookmark", "a.png");
                v.Mark("", "shortcut", "s" + Path.DirectorySeparatorChar + "x.png");
                v.Open(select: "a.png");
                // Renaming a.png to z.png should move the file and rewrite its bookmark entry. The
                // refreshed selection arrives on the message loop, so the test waits with Until.
                Rename(v, "z.png");
                Viewer.Until(() => v.Selected == "z.png");
                Assert.True(File.Exists(v.At("z.png")));
                Assert.False(File.Exists(v.At("a.png")));
                Assert.Equal(new[] { "z.png" }, v.Lines("", "bookmark"));
                // Renaming z.png to b.png, a name already taken, brings up a second modal form,
                // which is answered OK. Both files still exist afterwards and the bookmark still
                // names z.png, so the clash leaves z.png in place.
                Rename(v, "b.png");
                Viewer.Answer(DialogResult.OK);
                Viewer.Until(() => v.Selected == "b.png");
                Assert.True(File.Exists(v.At("z.png")) && File.Exists(v.At("b.png")));
                Assert.Equal(new[] { "z.png" }, v.Lines("", "bookmark"));
                v.Select("[s]");
                // Renaming folder s to t should move its contents and rewrite the shortcut entry,
                // which holds the path relative to the root with the platform separator.
                Rename(v, "t");
                Viewer.Until(() => v.Selected == "[t]");
                Assert.True(File.Exists(v.At("t/x.png")));
                Assert.Equal(new[] { "t" + Path.DirectorySeparatorChar + "x.png" }, v.Lines("", "shortcut"));
                v.Select("b.png");
                // Cancelling the dialog changes nothing: the folder comes first, then the files
                // and the shortcut row named by its relative path, in sorted order.
                Viewer.Answer(DialogResult.Cancel);
                v.Service.RenameItem(v.List, v.Picture, "");
                Assert.Equal(new[] { "[t]", "b.png", "t" + Path.DirectorySeparatorChar + "x.png", "z.png" }, v.Names);
            }
        }

        /// <summary>
        /// Finds a button by the Name string set in InitializeComponent, so renaming a control
        /// there breaks these lookups.
        /// </summary>
        static void Click(Form form, string button) => ((Button)form.Controls[button]).PerformClick();

        [Fact]
        public void JumpList_AddsDeletesAndKeepsFoldersInEmi2Dat()
        {
            using (var v = new Viewer("a/x.png", "b/"))
            {
                v.Context.AppPath = v.Root;
                using (var dialog = new JumpListDialog())
                {
                    dialog.Show();
                    // Adding the picture twice stores its containing folder a only once, and
                    // adding folder b stores b itself. The file is read after the dialog is
                    // disposed.
                    dialog.SetCurrent(new FileListElement(false, "x.png", v.At("a/x.png")));
                    Click(dialog, "addButton");
                    Click(dialog, "addButton");
                    dialog.SetCurrent(new FileListElement(true, "b", v.At("b")));
                    Click(dialog, "addButton");
                }
                Assert.Equal(new[] { v.At("a"), v.At("b") }, File.ReadAllLines(v.At("emi2.dat")));
                using (var dialog = new JumpListDialog())
                {
                    dialog.Show();
                    // A new dialog loads the two saved folders.
                    var list = (ListBox)dialog.Controls["jumpListBox"];
                    Assert.Equal(2, list.Items.Count);
                    list.SelectedIndex = 0;
                    Click(dialog, "deleteButton");
                    // After the selected row is deleted, nothing is selected, so OK leaves
                    // selectedPath null.
                    Click(dialog, "okButton");
                    Assert.Null(dialog.selectedPath);
                    // Selecting the remaining row b and pressing OK returns its path and an OK
                    // result. The deletion is kept, so emi2.dat then lists only b.
                    list.SelectedIndex = 0;
                    Click(dialog, "okButton");
                    Assert.Equal(v.At("b"), dialog.selectedPath);
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }
                Assert.Equal(new[] { v.At("b") }, File.ReadAllLines(v.At("emi2.dat")));
            }
        }

        [Fact]
        public void Help_LoadsItsText()
        {
            using (var dialog = new HelpDialog())
            {
                dialog.Show();
                // The help dialog is expected to fill its helpText control on showing.
                Assert.Contains("EMI2 Help", dialog.Controls["helpText"].Text);
            }
        }
    }
}
