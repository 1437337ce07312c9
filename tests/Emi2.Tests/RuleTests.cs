/*
 * Checks the rules beneath the jobs without the main window: FileListElement.SortKey ordering,
 * FileMarker reading and writing its .dat file, and Emi2Service.GetAutoDirParent climbing back up.
 * The marker and climb tests use a Viewer only for its temporary folder and file helpers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Emi2.Tests
{
    /// <summary>The rules the jobs rest on: the sort key, marker files and the climb back up.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Digit runs compare as numbers, so 2b precedes 10a and a2 precedes a10. The full-width ３
        /// counts as 3, placing it between a2 and a10. 前編, 中編 and 後編 sort in that episode order.
        /// Folder z, added last, still comes first.
        /// </summary>
        [Fact]
        public void SortKey_OrdersNumbersFullWidthDigitsAndEpisodesNaturallyFoldersFirst()
        {
            var names = new[] { "x後編.png", "10a.png", "a10.png", "x前編.png", "a３.png", "2b.png", "x中編.png", "a2.png" };
            var elems = names.Select(n => new FileListElement(false, n, n)).ToList();
            elems.Add(new FileListElement(true, "z", "z"));
            Assert.Equal(
                new[] { "[z]", "2b.png", "10a.png", "a2.png", "a３.png", "a10.png", "x前編.png", "x中編.png", "x後編.png" },
                elems.OrderBy(x => x.SortKey).Select(x => x.DisplayName));
        }

        [Fact]
        public void FileMarker_SavesReadsAndDeletesItsFileInTheFolder()
        {
            // Save writes the keys in insertion order. Read drops names whose file is gone. Given
            // a list, Read keeps only the names found in it. GetFileElementList and
            // GetDirElementList split the entries by kind. An empty map makes Save delete the
            // file, and Delete leaves the map entries in place.
            using (var v = new Viewer("a.png", "b.png", "s/"))
            {
                var marker = new FileMarker("bookmark");
                marker.Read(v.Root, null);
                Assert.Empty(marker.MarkMap);
                marker.MarkMap.Add("a.png", new FileListElement(false, "a.png", v.At("a.png")));
                marker.MarkMap.Add("s", new FileListElement(true, "s", v.At("s")));
                marker.MarkMap.Add("b.png", new FileListElement(false, "b.png", v.At("b.png")));
                marker.Save(v.Root);
                Assert.Equal(new[] { "a.png", "s", "b.png" }, v.Lines("", "bookmark"));

                File.Delete(v.At("b.png"));
                var read = new FileMarker("bookmark");
                read.Read(v.Root, null);
                Assert.Equal(new[] { "a.png" }, read.GetFileElementList().Select(x => x.FileName));
                Assert.Equal(new[] { "s" }, read.GetDirElementList().Select(x => x.FileName));
                read.Read(v.Root, new List<FileListElement> { new FileListElement(true, "s", v.At("s")) });
                Assert.Equal(new[] { "s" }, read.MarkMap.Keys);

                read.MarkMap.Clear();
                read.Save(v.Root);
                Assert.False(File.Exists(v.At("bookmark.dat")));
                read.MarkMap.Add("a.png", null);
                read.Delete(v.Root);
                Assert.Single(read.MarkMap);
            }
        }

        /// <summary>
        /// With p marking q and q marking r, the climb from p/q with [r] selected passes q and p,
        /// both entered through their marks. It ends at the root with [p] selected. From p with
        /// [other], which is not p's mark, it stays put.
        /// </summary>
        [Fact]
        public void GetAutoDirParent_ClimbsPastFoldersEnteredThroughTheirSkipMark()
        {
            using (var v = new Viewer("p/q/r/", "p/other/"))
            {
                v.Mark("p", "autodir", "q");
                v.Mark("p/q", "autodir", "r");
                var service = new Emi2Service();
                var top = service.GetAutoDirParent(new ReturnPathDto(v.At("p/q"), "[r]"));
                Assert.Equal(v.Root, top.fullPath);
                Assert.Equal("[p]", top.selectedItemDisplayName);
                var stay = service.GetAutoDirParent(new ReturnPathDto(v.At("p"), "[other]"));
                Assert.Equal(v.At("p"), stay.fullPath);
                Assert.Equal("[other]", stay.selectedItemDisplayName);
            }
        }
    }
}
