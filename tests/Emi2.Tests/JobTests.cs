/*
 * Exercises each main-window job of Emi2Service against a fresh temporary folder built by Viewer.
 * The tests call the service methods with the Viewer's list, picture box, filter box and split
 * container, in place of the window's own controls. Each test opens a folder with Open, acts, then
 * checks the display names, the selection, the shared Emi2Context and the marker .dat files. A job
 * that asks a question has its answer queued with Viewer.Answer before the call. A job that
 * refreshes the list asynchronously is awaited with Viewer.Until.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Emi2.Tests
{
    /// <summary>One test for each job of the main window, through Emi2Service.</summary>
    public class JobTests
    {
        /// <summary>
        /// Folders come first in brackets, then pictures and PDFs in natural order, so a2 precedes
        /// a10. e.txt is dropped, and the upper-case .JFIF still counts, so extension matching
        /// ignores case. Opening selects row 0 and records the folder as CurrentPath.
        /// </summary>
        [Fact]
        public void Start_ListsFoldersFirstThenPicturesAndPdfsInNaturalOrder()
        {
            using (var v = new Viewer("b/", "a/", "a10.png", "a2.png", "c.jpeg", "d.pdf", "e.txt", "f.JFIF"))
            {
                v.Open();
                Assert.Equal(new[] { "[a]", "[b]", "a2.png", "a10.png", "c.jpeg", "d.pdf", "f.JFIF" }, v.Names);
                Assert.Equal(0, v.List.SelectedIndex);
                Assert.Equal(v.Root, v.Context.CurrentPath);
            }
        }

        /// <summary>
        /// a.png is made 50 pixels wide and is shown on opening. OnKeyDown with both flags false is
        /// a plain move down one row. Reaching the PDF leaves an image only 1 pixel wide in the
        /// pane.
        /// </summary>
        [Fact]
        public void Browse_ShowsTheSelectedPictureAndClearsThePaneForAPdf()
        {
            using (var v = new Viewer())
            {
                v.Make("a.png", 50);
                v.Make("b.pdf");
                v.Open();
                Assert.Equal(50, v.Picture.Image.Width);
                v.Service.OnKeyDown(v.List, v.Picture, false, false);
                Assert.Equal("b.pdf", v.Selected);
                Assert.Equal(1, v.Picture.Image.Width);
            }
        }

        /// <summary>
        /// Selecting a folder previews a picture inside it. In p, a.png (width 11) is hidden, so
        /// b.png (12) shows. In q, the autodir mark leads to r and r's mark to d.png (14), passing
        /// over c.png. An empty folder gives the 1-pixel image.
        /// </summary>
        [Fact]
        public void FolderPreview_FollowsAutoMarksElseTakesTheFirstNotHiddenPicture()
        {
            using (var v = new Viewer("q/r/c.png", "empty/"))
            {
                v.Make("p/a.png", 11);
                v.Make("p/b.png", 12);
                v.Make("q/r/d.png", 14);
                v.Mark("p", "hiddenmark", "a.png");
                v.Mark("q", "autodir", "r");
                v.Mark("q/r", "autodir", "d.png");
                v.Open();
                v.Select("[p]");
                Assert.Equal(12, v.Picture.Image.Width);
                v.Select("[q]");
                Assert.Equal(14, v.Picture.Image.Width);
                v.Select("[empty]");
                Assert.Equal(1, v.Picture.Image.Width);
            }
        }

        /// <summary>
        /// Right enters the selected folder and Left leaves it. Without shift, the autodir mark of
        /// s pointing to t makes Right go straight through to s/t, and Left climbs back past s to
        /// the root with [s] selected. With shift the mark is ignored: Right stops in s with [t]
        /// selected, and Right then Left returns to s with [t] selected again.
        /// </summary>
        [Fact]
        public void EnterAndLeave_FollowFolderSkipMarksAndWithShiftIgnoreThem()
        {
            using (var v = new Viewer("s/t/x.png", "s/u/"))
            {
                v.Mark("s", "autodir", "t");
                v.Open(select: "[s]");
                v.Service.OnKeyRight(v.List, v.Picture, v.Filter, false);
                Assert.Equal(v.At("s/t"), v.Context.CurrentPath);
                Assert.Equal("x.png", v.Selected);
                v.Service.OnKeyLeft(v.List, v.Picture, v.Filter, false);
                Assert.Equal(v.Root, v.Context.CurrentPath);
                Assert.Equal("[s]", v.Selected);
                v.Service.OnKeyRight(v.List, v.Picture, v.Filter, true);
                Assert.Equal(v.At("s"), v.Context.CurrentPath);
                Assert.Equal("[t]", v.Selected);
                v.Service.OnKeyRight(v.List, v.Picture, v.Filter, true);
                v.Service.OnKeyLeft(v.List, v.Picture, v.Filter, true);
                Assert.Equal(v.At("s"), v.Context.CurrentPath);
                Assert.Equal("[t]", v.Selected);
            }
        }

        /// <summary>
        /// Space switches the 800 x 600 picture from Zoom to AutoSize at actual size, and Scale 1.5
        /// then gives 1200 x 900 after RedrawPicture. At actual size, Down and Right scroll by half
        /// of Panel2's client size instead of moving the selection or changing folder. For example,
        /// a pane 300 high gives Location.Y = -150. Space again returns to Zoom, filling the pane.
        /// </summary>
        [Fact]
        public void Zoom_SwitchesBetweenFitAndActualSizeScalesAndScrolls()
        {
            using (var v = new Viewer())
            {
                v.Make("big.png", 800, 600);
                v.Open();
                var pane = v.Split.Panel2.ClientSize;
                v.Service.OnKeySpace(v.List, v.Picture, v.Split);
                Assert.Equal(PictureBoxSizeMode.AutoSize, v.Picture.SizeMode);
                Assert.Equal(new System.Drawing.Size(800, 600), v.Picture.Size);
                v.Context.Scale = 1.5;
                v.Service.RedrawPicture(v.List, v.Picture);
                Assert.Equal(new System.Drawing.Size(1200, 900), v.Picture.Size);
                v.Service.OnKeyDown(v.List, v.Picture, false, false);
                Assert.Equal(-(pane.Height / 2), v.Picture.Location.Y);
                v.Service.OnKeyRight(v.List, v.Picture, v.Filter, false);
                Assert.Equal(-(pane.Width / 2), v.Picture.Location.X);
                v.Service.OnKeySpace(v.List, v.Picture, v.Split);
                Assert.Equal(PictureBoxSizeMode.Zoom, v.Picture.SizeMode);
                Assert.Equal(pane, v.Picture.Size);
            }
        }

        /// <summary>
        /// ToggleBookmark with false flips the mark on c.png, and SaveBookmark writes it to
        /// bookmark.dat. Down and Up with the first flag true jump to the next or previous
        /// bookmarked row; c.png is the only one, so both land on it. Toggling with true forces the
        /// mark on, so c.png stays marked. Toggling once more with false removes it, and saving an
        /// empty set deletes the file.
        /// </summary>
        [Fact]
        public void Bookmark_TogglesForcesAndJumpsBetweenMarkedRows()
        {
            using (var v = new Viewer("a.png", "b.png", "c.png"))
            {
                v.Open(select: "c.png");
                v.Service.ToggleBookmark(v.List, false);
                v.Service.SaveBookmark();
                Assert.Equal(new[] { "c.png" }, v.Lines("", "bookmark"));
                v.Select("a.png");
                v.Service.OnKeyDown(v.List, v.Picture, true, false);
                Assert.Equal("c.png", v.Selected);
                v.Service.OnKeyUp(v.List, v.Picture, true, false);
                Assert.Equal("c.png", v.Selected);
                v.Service.ToggleBookmark(v.List, true);
                v.Service.SaveBookmark();
                Assert.Equal(new[] { "c.png" }, v.Lines("", "bookmark"));
                v.Service.ToggleBookmark(v.List, false);
                v.Service.SaveBookmark();
                Assert.False(File.Exists(v.At("bookmark.dat")));
            }
        }

        /// <summary>
        /// A move with the second flag true toggles the hidden mark of the current row, then moves.
        /// Down marks a.png and moves to b.png. Up marks b.png and returns to a.png. Down unmarks
        /// a.png, leaving only b.png. hiddenmark.dat is written with no separate save call.
        /// </summary>
        [Fact]
        public void HiddenMark_TogglesTheSelectedRowAndMoves()
        {
            using (var v = new Viewer("a.png", "b.png", "c.png"))
            {
                v.Open();
                v.Service.OnKeyDown(v.List, v.Picture, false, true);
                Assert.Equal("b.png", v.Selected);
                Assert.Equal(new[] { "a.png" }, v.Lines("", "hiddenmark"));
                v.Service.OnKeyUp(v.List, v.Picture, false, true);
                v.Service.OnKeyDown(v.List, v.Picture, false, true);
                Assert.Equal(new[] { "b.png" }, v.Lines("", "hiddenmark"));
            }
        }

        /// <summary>
        /// A folder's autodir.dat keeps at most one folder and one picture. Marking t replaces s,
        /// and marking b.png replaces a.png. Toggling b.png again removes it and leaves only t.
        /// </summary>
        [Fact]
        public void AutoMark_KeepsOneFolderAndOnePictureAMark()
        {
            using (var v = new Viewer("s/", "t/", "a.png", "b.png"))
            {
                v.Open(select: "[s]");
                v.Service.ToggleAutoDir(v.List);
                v.Select("[t]");
                v.Service.ToggleAutoDir(v.List);
                v.Select("a.png");
                v.Service.ToggleAutoDir(v.List);
                v.Select("b.png");
                v.Service.ToggleAutoDir(v.List);
                Assert.Equal(new[] { "t", "b.png" }, v.Lines("", "autodir"));
                v.Service.ToggleAutoDir(v.List);
                Assert.Equal(new[] { "t" }, v.Lines("", "autodir"));
            }
        }

        /// <summary>
        /// An autodir mark set on c.png inside s makes entering s select c.png instead of the first
        /// picture, a.png.
        /// </summary>
        [Fact]
        public void EnteringAFolder_SelectsItsRepresentativePicture()
        {
            using (var v = new Viewer("s/a.png", "s/c.png"))
            {
                v.Open("s", "c.png");
                v.Service.ToggleAutoDir(v.List);
                v.Open(select: "[s]");
                v.Service.OnKeyRight(v.List, v.Picture, v.Filter, false);
                Assert.Equal("c.png", v.Selected);
            }
        }

        /// <summary>
        /// Each filter cycles through three states. A call with true shows only marked entries (●),
        /// a call with false hides them (×), and the same call again returns to showing everything
        /// (〇). FavD with true keeps only bookmarked d1 but all files. FavF with false hides
        /// bookmarked f1.png. Hid with false drops f2.png, and with true keeps only f2.png.
        /// Reload's second argument filters names ignoring case, so cAT keeps Cat.png; the selected
        /// [d1] stays while [d2] goes.
        /// </summary>
        [Fact]
        public void Filters_NarrowTheListAndShowTheirStateInTheLabel()
        {
            using (var v = new Viewer("d1/", "d2/", "f1.png", "f2.png", "Cat.png"))
            {
                var label = new Label();
                v.Mark("", "bookmark", "d1", "f1.png");
                v.Mark("", "hiddenmark", "f2.png");
                v.Open();
                v.Service.ToggleBookmarkedDirMode(v.List, true, "");
                v.Service.UpdateFilterModeLabel(label);
                Assert.Equal(new[] { "[d1]", "Cat.png", "f1.png", "f2.png" }, v.Names);
                Assert.Equal("FavD:● FavF:〇 Hid:〇", label.Text);
                v.Service.ToggleBookmarkedDirMode(v.List, true, "");
                v.Service.ToggleBookmarkedFileMode(v.List, false, "");
                v.Service.UpdateFilterModeLabel(label);
                Assert.Equal(new[] { "[d1]", "[d2]", "Cat.png", "f2.png" }, v.Names);
                Assert.Equal("FavD:〇 FavF:× Hid:〇", label.Text);
                v.Service.ToggleBookmarkedFileMode(v.List, false, "");
                v.Service.ToggleHiddenFileMode(v.List, false, "");
                Assert.DoesNotContain("f2.png", v.Names);
                v.Service.ToggleHiddenFileMode(v.List, false, "");
                v.Service.ToggleHiddenFileMode(v.List, true, "");
                v.Service.UpdateFilterModeLabel(label);
                Assert.Equal(new[] { "f2.png" }, v.Names);
                Assert.Equal("FavD:〇 FavF:〇 Hid:●", label.Text);
                v.Service.ToggleHiddenFileMode(v.List, true, "");
                v.Select("[d1]");
                v.Service.Reload(v.List, "cAT");
                Assert.Equal(new[] { "[d1]", "Cat.png" }, v.Names);
            }
        }

        /// <summary>
        /// MakeShortCut, answered OK, records s/x.png in the parent folder as a row named by its
        /// relative path. Selecting that row resolves to the real file and shows its 33-pixel
        /// picture. Deleting the row with Yes removes only the row; the file stays.
        /// </summary>
        [Fact]
        public void Shortcut_IsListedInTheParentShownAndDeletedAlone()
        {
            using (var v = new Viewer())
            {
                v.Make("s/x.png", 33);
                v.Open("s");
                Viewer.Answer(DialogResult.OK);
                v.Service.MakeShortCut(v.List);
                v.Open();
                var name = "s" + Path.DirectorySeparatorChar + "x.png";
                v.Select(name);
                Assert.True(File.Exists(v.Service.GetCurrentElem(v.List).FullPath));
                Assert.Equal(33, v.Picture.Image.Width);
                Viewer.Answer(DialogResult.Yes);
                v.Service.DeleteItem(v.List, v.Picture, "");
                Viewer.Until(() => !v.Names.Contains(name));
                Assert.Equal(new[] { "[s]" }, v.Names);
                Assert.True(File.Exists(v.At("s/x.png")));
            }
        }

        /// <summary>
        /// DeleteItem asks first, and No keeps b.png. Yes deletes it, and because it was the only
        /// bookmark, bookmark.dat goes too. Deleting folder s removes it along with its contents.
        /// </summary>
        [Fact]
        public void Delete_AsksThenRemovesTheFileOrFolderAndItsBookmark()
        {
            using (var v = new Viewer("s/x.png", "a.png", "b.png"))
            {
                v.Mark("", "bookmark", "b.png");
                v.Open(select: "b.png");
                Viewer.Answer(DialogResult.No);
                v.Service.DeleteItem(v.List, v.Picture, "");
                Assert.True(File.Exists(v.At("b.png")));
                Viewer.Answer(DialogResult.Yes);
                v.Service.DeleteItem(v.List, v.Picture, "");
                Viewer.Until(() => v.Names.Length == 2);
                Assert.Equal(new[] { "[s]", "a.png" }, v.Names);
                Assert.False(File.Exists(v.At("b.png")));
                Assert.False(File.Exists(v.At("bookmark.dat")));
                v.Select("[s]");
                Viewer.Answer(DialogResult.Yes);
                v.Service.DeleteItem(v.List, v.Picture, "");
                Viewer.Until(() => v.Names.Length == 1);
                Assert.False(Directory.Exists(v.At("s")));
            }
        }

        /// <summary>
        /// One Yes deletes every hidden-marked entry, both the folder s and a.png, and removes
        /// hiddenmark.dat.
        /// </summary>
        [Fact]
        public void DeleteHiddenMarks_RemovesEveryHiddenItem()
        {
            using (var v = new Viewer("s/x.png", "a.png", "b.png"))
            {
                v.Mark("", "hiddenmark", "s", "a.png");
                v.Open();
                Viewer.Answer(DialogResult.Yes);
                v.Service.DeleteHiddenMarks(v.List, v.Picture, "");
                Viewer.Until(() => v.Names.Length == 1);
                Assert.Equal(new[] { "b.png" }, v.Names);
                Assert.False(Directory.Exists(v.At("s")));
                Assert.False(File.Exists(v.At("a.png")));
                Assert.False(File.Exists(v.At("hiddenmark.dat")));
            }
        }

        /// <summary>
        /// Reload rereads the folder, so the new b.png appears between a and c while the selection
        /// stays on c.png.
        /// </summary>
        [Fact]
        public void Reload_KeepsTheSelectionAndShowsNewFiles()
        {
            using (var v = new Viewer("a.png", "c.png"))
            {
                v.Open(select: "c.png");
                v.Make("b.png");
                v.Service.Reload(v.List, "");
                Assert.Equal(new[] { "a.png", "b.png", "c.png" }, v.Names);
                Assert.Equal("c.png", v.Selected);
            }
        }
    }
}
