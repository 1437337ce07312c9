/*
 * Drives a WinForms browser for folders, image files and PDFs. It lists a folder's subfolders,
 * chosen image files and shortcut entries in a ListBox, shows the selected item in a PictureBox,
 * and handles key and mouse scrolling, renaming, deleting and per-folder marks. OnChangeDirectory
 * is the hub: MakeFileList builds the list, which is then sorted by SortKey; the bookmark, hidden,
 * auto and shortcut marker fields are re-read for the new folder; the mark filters and the text
 * filter prune the list; and the selection is restored by display name. Shared state lives in the
 * Emi2Context instance (current path, list, filters, return stack, scale, last cursor point) and
 * in the marker fields, whose Save calls write to context.CurrentPath. In auto mode, navigation
 * follows auto marks downward, and context.ReturnPathStack records where to climb back to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Emi2 {
    class Emi2Service {
        /// <summary>
        /// Context returned by Emi2Context.GetInstance. The methods here read and write its
        /// CurrentPath, FileList, the three filter settings, ReturnPathStack, Scale and prevPoint.
        /// </summary>
        private Emi2Context context = Emi2Context.GetInstance();
        /// <summary>
        /// Each marker field is built with a fixed marker name and re-read by OnChangeDirectory for
        /// every folder it lists, so these four describe the folder being shown. When another
        /// folder's marks are needed, methods build a temporary FileMarker with the same MarkerName
        /// and leave these fields alone.
        /// </summary>
        private FileMarker bookmarkMarker = new FileMarker("bookmark");
        private FileMarker hiddenMarker = new FileMarker("hiddenmark");
        private FileMarker autoMarker = new FileMarker("autodir");
        private FileMarker shortcutMarker = new FileMarker("shortcut");

        /// <summary>
        /// Initialize has an empty body, so construction only runs the field initializers above.
        /// </summary>
        public Emi2Service() {
            Initialize();
        }

        public void Initialize() {
        }

        //ディレクトリを移動したときに処理
        public void OnChangeDirectory(string targetPath, ListBox fileListBox, string selectedItemName, string filterString) {

                // 初期化
            context.FileList.Clear();
            // CurrentPath is set before the marker reads below, because those reads and any later
            // Save use context.CurrentPath as their folder.
            context.CurrentPath = targetPath;
            // The ListBox is emptied here and refilled in one AddRange only after every filter has
            // run.
            fileListBox.Items.Clear();

                // カレントパスにあるディレクトリ/ファイルの一覧を取得
            context.FileList = MakeFileList(targetPath).OrderBy(x => x.SortKey).ToList();

            // The markers are read after the list exists, because Read receives FileList; the
            // shortcut marker is read with null instead. These reads must come before the filters,
            // which query bookmarkMarker and hiddenMarker to decide what to drop.
            bookmarkMarker.Read(context.CurrentPath, context.FileList);
            hiddenMarker.Read(context.CurrentPath, context.FileList);
            autoMarker.Read(context.CurrentPath, context.FileList);
            shortcutMarker.Read(context.CurrentPath, null);

                // Directory, Fileでフィルターされているとき
            selectedItemName = this.FilterDirectoryList(selectedItemName);
            // Each filter may remove the item that was to be selected; it then hands back the name
            // of the entry just above it, so the selection falls on a neighbour. The filters run
            // in sequence, so each one works with the name the previous one chose. Example: list
            // [A, B, C] with C selected; if the directory filter drops C, the name becomes B, and
            // if the file filter then drops B, it becomes A.
            selectedItemName = this.FilterFileList(selectedItemName);
            selectedItemName = this.FilterHiddenList(selectedItemName);
            // 入力された文字列によるフィルター
            this.FilterText(selectedItemName, filterString);


                // listboxにアイテムを追加
            fileListBox.Items.AddRange(context.FileList.ToArray());
            // listboxの選択インデックスを決定し直す
            int index = -1;
            // Matching is by DisplayName, the form callers pass in, and the first match wins.
            if (selectedItemName != null) {
                for (int i = 0; i < fileListBox.Items.Count; i++) {
                    FileListElement elem = (FileListElement)fileListBox.Items[i];
                    if (selectedItemName.Equals(elem.DisplayName)) {
                        index = i;
                        break;
                    }
                }
            }

            // When the name is null or no item matches, the first item is selected. An empty list
            // keeps the -1 index that Items.Clear left.
            if (index >= 0) {
                fileListBox.SelectedIndex = index;
            }
            else {
                if (fileListBox.Items.Count > 0) {
                    fileListBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Applies context.DirFilter to directory entries only. BOOKMARKED keeps bookmarked
        /// directories, NOT_BOOKMARKED keeps the rest, and files always pass. The loop runs from
        /// the end, so RemoveAt never shifts an entry that is still to be visited.
        /// </summary>
        private string FilterDirectoryList(string selectedItemName) {
            if (context.DirFilter == Emi2Context.FileListFilterType.ALL) {
                return selectedItemName;
            }

            for (int i = context.FileList.Count - 1; i >= 0; i--) {
                if (context.FileList[i].IsDir) {
                    string fileName = context.FileList[i].FileName;
                    string dispName = context.FileList[i].DisplayName;
                    bool remove = false;

                    if (context.DirFilter == Emi2Context.FileListFilterType.BOOKMARKED) {
                        if (!bookmarkMarker.contains(fileName)) {
                            remove = true;
                        }
                    }
                    else if (context.DirFilter == Emi2Context.FileListFilterType.NOT_BOOKMARKED) {
                        if (bookmarkMarker.contains(fileName)) {
                            remove = true;
                        }
                    }

                    if (remove) {
                        if (dispName.Equals(selectedItemName)) {
                            // The entry above has not been checked yet by the backward loop. If it
                            // is removed too, the name moves up once more. At index 0 there is
                            // nothing above, so the name becomes null and OnChangeDirectory
                            // selects the first item.
                            selectedItemName = (i > 0) ? context.FileList[i - 1].DisplayName : null;
                        }
                        context.FileList.RemoveAt(i);
                    }
                }
            }
            return selectedItemName;
        }

        /// <summary>
        /// Same contract as FilterDirectoryList, applied to non-directory entries and driven by
        /// context.FileFilter against the same bookmark marks.
        /// </summary>
        private string FilterFileList(string selectedItemName) {
            if (context.FileFilter == Emi2Context.FileListFilterType.ALL) {
                return selectedItemName;
            }

            for (int i = context.FileList.Count - 1; i >= 0; i--) {
                if (!context.FileList[i].IsDir) {
                    string fileName = context.FileList[i].FileName;
                    string dispName = context.FileList[i].DisplayName;
                    bool remove = false;

                    if (context.FileFilter == Emi2Context.FileListFilterType.BOOKMARKED) {
                        if (!bookmarkMarker.contains(fileName)) {
                            remove = true;
                        }
                    }
                    else if (context.FileFilter == Emi2Context.FileListFilterType.NOT_BOOKMARKED) {
                        if (bookmarkMarker.contains(fileName)) {
                            remove = true;
                        }
                    }

                    if (remove) {
                        if (dispName.Equals(selectedItemName)) {
                            selectedItemName = (i > 0) ? context.FileList[i - 1].DisplayName : null;
                        }
                        context.FileList.RemoveAt(i);
                    }
                }
            }
            return selectedItemName;
        }

        /// <summary>
        /// Applies context.HiddenFilter to every entry, directories and files alike, against the
        /// hidden marks. Here BOOKMARKED keeps only hidden-marked entries and NOT_BOOKMARKED drops
        /// them.
        /// </summary>
        private string FilterHiddenList(string selectedItemName) {
            if (context.HiddenFilter == Emi2Context.FileListFilterType.ALL) {
                return selectedItemName;
            }

            for (int i = context.FileList.Count - 1; i >= 0; i--) {
                string fileName = context.FileList[i].FileName;
                string dispName = context.FileList[i].DisplayName;
                bool remove = false;

                if (context.HiddenFilter == Emi2Context.FileListFilterType.BOOKMARKED) {
                    if (!hiddenMarker.contains(fileName)) {
                        remove = true;
                    }
                }
                else if (context.HiddenFilter == Emi2Context.FileListFilterType.NOT_BOOKMARKED) {
                    if (hiddenMarker.contains(fileName)) {
                        remove = true;
                    }
                }

                if (remove) {
                    if (dispName.Equals(selectedItemName)) {
                        selectedItemName = (i > 0) ? context.FileList[i - 1].DisplayName : null;
                    }
                    context.FileList.RemoveAt(i);
                }
            }
            return selectedItemName;
        }

        /// <summary>
        /// Case-insensitive substring filter on FileName: both sides are upper-cased before
        /// Contains. The entry whose DisplayName equals the selected name is kept even when it does
        /// not match, so the current selection survives typing. A null or empty filterString leaves
        /// the list unchanged. Example: filter "ab" keeps "xABc.jpg" and drops "cat.png".
        /// </summary>
        private void FilterText(string selectedItemName, string filterString) {
            if (filterString == null) {
                return;
            }
            if (filterString.Length == 0) {
                return;
            }
            for (int i = context.FileList.Count - 1; i >= 0; i--) {
                string fileName = context.FileList[i].FileName.ToUpper();
                if (!context.FileList[i].DisplayName.Equals(selectedItemName)) {
                    if (!fileName.Contains(filterString.ToUpper())) {
                        context.FileList.RemoveAt(i);
                    }
                }
            }
        }

        // 指定したディレクトリの下のフォルダ/ファイルのリストを作る
        private List<FileListElement> MakeFileList(string targetPath) {

            // Builds the unsorted listing for targetPath in three parts: directories, then files
            // accepted by ChooseImageFiles, then the shortcut entries stored for that folder.
            // Callers sort the result by SortKey themselves.
            List<FileListElement> elemList = new List<FileListElement>();
            // ディレクトリ一覧を作る
            string[] dirs = new string[0];
            try {
                // Any exception from enumeration, such as a missing folder or denied access, is
                // swallowed and treated as a folder with no subfolders. Files get the same
                // treatment below.
                dirs = Directory.GetDirectories(targetPath);
            }
            catch {
                dirs = new string[0];
            }

            foreach (string targetDir in dirs) {

                DirectoryInfo directoryInfo = new DirectoryInfo(targetDir);

                // DirectoryはFileListElementに変換してFileListに追加する
                FileListElement fileListElement = new FileListElement(true, directoryInfo.Name, directoryInfo.FullName);
                // Directories become elements with IsDir true, using the folder's short name and
                // full path.
                elemList.Add(fileListElement);
            }

            string[] files = new string[0];
            try {
                files = Directory.GetFiles(targetPath);
            }
            catch {
                files = new string[0];
            }
            List<FileListElement> filesList = this.ChooseImageFiles(files);
            elemList.AddRange(filesList);

            // A fresh marker is used because MakeFileList also lists folders other than the
            // current one, as in GetAutoDirParent, getAutoTargetDir and GetPreviewPath. Reading
            // into the shortcutMarker field would replace the current folder's shortcuts.
            FileMarker targetShortcutMarker = new FileMarker(this.shortcutMarker.MarkerName);
            targetShortcutMarker.Read(targetPath, null);
            // The shortcut elements are the marker's own MarkMap values, added as they are. When a
            // folder has no shortcut entries, Delete is called for this marker name on that
            // folder; this happens on every listing, including those made only to look up auto
            // marks.
            List<FileListElement> targetShortcutElems = targetShortcutMarker.MarkMap.Values.ToList();
            if (targetShortcutElems.Count > 0) {
                elemList.AddRange(targetShortcutElems);
            }
            else {
                targetShortcutMarker.Delete(targetPath);
            }

            return elemList;
        }

        // 指定したファイルの中から画像・PDFファイルのリストを作る
        private List<FileListElement> ChooseImageFiles(string[] allFiles) {

            // Turns the accepted paths into non-directory elements in input order; nothing is
            // sorted here.
            List<FileListElement> elemList = new List<FileListElement>();
            // ファイルからFileListElementを作る
            foreach (string eachFile in allFiles) {

                FileInfo fileInfo = new FileInfo(eachFile);
                // Only these seven lower-cased extensions fall through to the add; every other
                // case takes default and continue. Example: "A.JPG" passes as ".jpg", "notes.txt"
                // is skipped, and a name without an extension has an empty Extension and is
                // skipped.
                switch (fileInfo.Extension.ToLower()) {
                    case ".pdf"    : break; 
                    case ".jpg"    : break;
                    case ".png"    : break;
                    case ".gif"    : break;
                    case ".bmp"    : break;
                    case ".jpeg"   : break;
                    case ".jfif"   : break;
                    default        : continue;
                }

                FileListElement fileListElement = new FileListElement(false, fileInfo.Name, fileInfo.FullName);
                elemList.Add(fileListElement);

            }

            return elemList;
        }

        //
        // 親ディレクトリに移動する
        //
        internal void ChangeToParentDirectory(ListBox fileListBox, string filterString, bool normalMode) {
            // At a drive root the DirectoryInfo has no Parent, so the key does nothing.
            if ((new DirectoryInfo(context.CurrentPath)).Parent == null)
                return;

            string selectedItemDisplayName = fileListBox.SelectedItem != null ? ((FileListElement)fileListBox.SelectedItem).DisplayName : null;
            // prevPath starts as the current folder; each branch below rewrites it into the folder
            // to open and the display name to select there.
            ReturnPathDto prevPath = new ReturnPathDto(context.CurrentPath, selectedItemDisplayName);

            if (normalMode)
            {
                // Normal mode climbs exactly one level, empties the return stack, and selects the
                // folder just left in its directory display form. Example: from C:\a\b the target
                // is C:\a with b selected.
                context.ReturnPathStack.Clear();
                DirectoryInfo prevPathDirInfo = new DirectoryInfo(prevPath.fullPath);
                DirectoryInfo newPathDirInfo = prevPathDirInfo.Parent;
                string newSelectedPathDispName = Emi2Context.MakeDirDisplayName(prevPathDirInfo.Name);

                if (newPathDirInfo != null)
                    prevPath.fullPath = newPathDirInfo.FullName;

                prevPath.selectedItemDisplayName = newSelectedPathDispName;
            }
            else
            {
                ReturnPathDto targetDir;

                // Auto mode takes the folder and selection pushed by the last auto descent when
                // there is one; otherwise it takes the plain parent with the current folder
                // selected. In both cases GetAutoDirParent may climb further while each step came
                // through an auto-marked directory.
                if (context.ReturnPathStack.Count > 0)
                {
                    ReturnPathDto prevTargetDir = context.ReturnPathStack.Pop();
                    targetDir = this.GetAutoDirParent(prevTargetDir);
                }
                else
                {
                    DirectoryInfo prevPathDirInfo = new DirectoryInfo(context.CurrentPath);
                    DirectoryInfo newPath = new DirectoryInfo(prevPath.fullPath).Parent;
                    string newSelectedPathDispName = Emi2Context.MakeDirDisplayName(prevPathDirInfo.Name);

                    ReturnPathDto dirInfo = new ReturnPathDto(newPath.FullName, newSelectedPathDispName);
                    targetDir = this.GetAutoDirParent(dirInfo);
                }
                prevPath = targetDir;
            }

            // Both modes finish through OnChangeDirectory, which re-reads the markers for the
            // target folder and applies the filters and filterString.
            this.OnChangeDirectory(prevPath.fullPath, fileListBox, prevPath.selectedItemDisplayName, filterString);

        }


        // 自動移動モードON時に，親ディレクトリへと移動するための探索を行う
        // 親になれる候補がつきるまで探索する
        internal ReturnPathDto GetAutoDirParent(ReturnPathDto startPathDto)
        {
            // Climbs from startPathDto while the folder's first auto-marked directory, taken from
            // GetDirElementList, has the display name that is to be selected. Each step moves to
            // the parent and selects the folder just left. It stops at the first folder where the
            // names differ, where no directory is marked, or where there is no parent, and returns
            // that folder with the name to select. Example: at C:\a selecting b, with b
            // auto-marked in C:\a, it moves to C:\ selecting a, then tests C:\ the same way.
            DirectoryInfo startDirInfo = new DirectoryInfo(startPathDto.fullPath);
            string targetElementName = startPathDto.selectedItemDisplayName;
            DirectoryInfo parent = startDirInfo.Parent;

            while (true) {

                if (parent == null)
                {
                    break;
                }

                // A new marker and listing are made for each folder visited, so the autoMarker
                // field keeps the current folder's marks.
                FileMarker markerAutoDir = new FileMarker(autoMarker.MarkerName);
                var selectedDirList = this.MakeFileList(startDirInfo.FullName);
                markerAutoDir.Read(startDirInfo.FullName, selectedDirList);
                List<FileListElement> directories = markerAutoDir.GetDirElementList();

                // 単独ディレクトリのみを特別扱いにする
                // また，親ディレクトリがnullなら探索終了
                if (directories.Count > 0)
                {
                    if (directories[0].DisplayName.Equals(targetElementName))
                    {
                        if (startDirInfo.Parent == null)
                        {
                            break;
                        }
                        else
                        {
                            targetElementName = Emi2Context.MakeDirDisplayName(startDirInfo.Name);
                            parent = new DirectoryInfo(startDirInfo.FullName).Parent;
                            startDirInfo = parent;

                            continue;
                        }
                    }
                }
                break;
            }
            return new ReturnPathDto(startDirInfo.FullName, targetElementName);
        }

        // 新しいディレクトリ一覧を表示する
        internal void ChangeToSelectedDirectory(ListBox fileListBox, string filterString, bool normalMode) {
            // Does nothing unless the selection is a directory element.
            object selectedItem = fileListBox.SelectedItem;
            if (!(selectedItem is FileListElement))
                return;

            FileListElement item = (FileListElement)selectedItem;
            if (!item.IsDir)
                return;

            // In auto mode the folder being left and the chosen entry are pushed, so
            // ChangeToParentDirectory can pop back to them. Normal mode discards the stack
            // instead.
            if (!normalMode)
            {

                ReturnPathDto prevPath = new ReturnPathDto(context.CurrentPath, item.DisplayName);
                context.ReturnPathStack.Push(prevPath);
            }
            else
            {
                context.ReturnPathStack.Clear();
            }

            string selectedDir = item.FullPath;


            if (!normalMode) // 通常モードは自動下ディレクトリ操作を行わない
            {
                // getAutoTargetDir can carry the descent through several auto-marked directories,
                // so selectedDir may end deeper than the chosen item.
                selectedDir = this.getAutoTargetDir(selectedDir);
            }
            

            //対象ディレクトリのディレクトリ一覧を取得
            var selectedDirList = this.MakeFileList(selectedDir);

            string selectedItemDispName = null;
            // 子ディレクトリ一覧をmarkerから検索して，自動移動マークされたアイテムを選択対象にする

            FileMarker markerAutoDir = new FileMarker(autoMarker.MarkerName);
            // The target folder's auto marks decide the initial selection. With no marks the name
            // stays null and OnChangeDirectory selects the first item.
            markerAutoDir.Read(selectedDir, selectedDirList);
            string[] fileListElems = markerAutoDir.MarkMap.Keys.ToArray();
            if (fileListElems.Length > 0)
            {
                // The first auto-marked element, whether file or directory, becomes the initial
                // selection in its own display form, which brackets a directory only.
                selectedItemDispName = markerAutoDir.MarkMap[fileListElems[0]].DisplayName;
            }

            // 指定したディレクトリに移動する
            this.OnChangeDirectory(selectedDir, fileListBox, selectedItemDispName, filterString);

        }

        /// <summary>
        /// Follows auto-marked directories downward from targetDir and returns the deepest folder
        /// reached. It stops when a folder has no auto marks or its marks hold no directory. If
        /// several marked directories exist, the ForEach keeps the last one met in MarkMap order.
        /// There is no depth limit; the loop ends only when a folder offers no marked directory.
        /// </summary>
        public string getAutoTargetDir(string targetDir)
        {
            while (true)
            {
                FileMarker markerAutoDir = new FileMarker(autoMarker.MarkerName);
                var selectedDirList = this.MakeFileList(targetDir); // カレントディレクトリ以下のディレクトリ群
                markerAutoDir.Read(targetDir, selectedDirList);
                if (markerAutoDir.MarkMap.Count == 0)
                    break;
                FileListElement markedElement = null;
                markerAutoDir.MarkMap.Values.ToList().ForEach(elem => {
                    if (elem.IsDir)
                    {
                        markedElement = elem;
                    }
                });

                if (markedElement == null)
                    break;

                // Each step restarts the loop on the marked directory, listing and reading its
                // marks afresh.
                targetDir = markedElement.FullPath;
            }
            return targetDir;
        }


        // ディレクトリが選択されたとき
        // 代表画像を探して表示する
        internal void OnSelectedDirectory(FileListElement elem, PictureBox mainPictureBox) {
            // 表示対象の画像のパスが決まってる場合
            if (elem.DirImagePath != null) {
                // DirImagePath caches the preview per element. NOIMAGE_PATH_KEYWORD records that
                // an earlier search found nothing, so the picture is cleared without searching;
                // any other value is shown directly.
                if (elem.DirImagePath.Equals(Emi2Context.NOIMAGE_PATH_KEYWORD)) {
                    this.ClearPicture(mainPictureBox);
                    return;
                }
                this.DisplayPicture(mainPictureBox, elem.DirImagePath);
                return;
            }

            // その他
            mainPictureBox.Location = new Point(0, 0);
            // Before a new search the box goes back to the top-left corner and takes its
            // container's size.
            mainPictureBox.Width = mainPictureBox.Parent.ClientRectangle.Width;
            mainPictureBox.Height = mainPictureBox.Parent.ClientRectangle.Height;

            // 残念ながら，初めて選んだまだ表示対象が決まってないディレクトリなので，新規に代表画像を探す
            string displayTargetFilePath = this.GetPreviewPath(elem.FullPath);
            // The found path is stored on the element, so the next selection of the same element
            // takes the cached branch above. Directory elements are rebuilt by each MakeFileList,
            // so the cache lasts only until the next listing.
            if (displayTargetFilePath != null) {
                elem.DirImagePath = displayTargetFilePath;
                this.DisplayPicture(mainPictureBox, elem.DirImagePath);
                return;
            }

            //残念ながら，どうしても画像が無い．
            //代表画像なし
            elem.DirImagePath = Emi2Context.NOIMAGE_PATH_KEYWORD;
            // With the keyword stored just above, the next selection of this element clears the
            // picture without searching again.
            this.ClearPicture(mainPictureBox);
        }

        //ディレクトリを選択中の場合に代表画像を探す
        private string GetPreviewPath(string targetDir) {

            // Searches in two stages. First it walks auto marks downward, taking the first
            // auto-marked file at any level or else descending into the first marked directory. If
            // the walk ends without a file, it takes the first image, in SortKey order, that is
            // not hidden-marked in the folder where the walk stopped. It returns null when that
            // folder cannot be read, holds no images, or all its images are hidden.
            String displayTargetFilePath = null;

            //自動移動マーカ有りで画像ファイルを探す。
            //自動移動マーカを下に下にたどって探索する。
            string autoTargetPath = targetDir;
            while (true) {
                FileMarker markerAutoDir = new FileMarker(autoMarker.MarkerName);
                var autoTargetFileList = this.MakeFileList(autoTargetPath);
                markerAutoDir.Read(autoTargetPath, autoTargetFileList);
                if (markerAutoDir.MarkMap.Count == 0)
                    break;

                // 画像ファイルを探索
                List<FileListElement> autoDirFiles = markerAutoDir.GetFileElementList();
                // Within one folder an auto-marked file wins over an auto-marked directory.
                if (autoDirFiles.Count > 0) {
                    displayTargetFilePath = autoDirFiles[0].FullPath;
                    break;
                }

                //自動移動マーカ一致でディレクトリを下る
                List<FileListElement> autoDirDirs = markerAutoDir.GetDirElementList();
                // Only the first marked directory is followed. ToggleAutoDir removes other marks
                // of the same kind before adding one, so a folder marked through it holds at most
                // one marked directory.
                FileListElement autoDirDir = (autoDirDirs.Count > 0) ? autoDirDirs[0] : null;

                if (autoDirDir == null)
                    break;

                autoTargetPath = autoDirDir.FullPath;
            }

            if (displayTargetFilePath != null)
                return displayTargetFilePath;

            //自動移動マーカがいずれも一致しなかった。
            //しかたないので普通に画像ファイルを探しにいく。
            //autoTargetPathの下から画像ファイルを探す。

            string fullPath = null;

            // The fallback scans autoTargetPath, which is the deepest folder the auto-mark walk
            // reached, not necessarily targetDir.
            String[] files = new string[0];
            try {
                files = Directory.GetFiles(autoTargetPath);
            }
            catch {
                // An unreadable folder ends the search with null instead of throwing.
                return null;
            }

            List<FileListElement> filesList = this.ChooseImageFiles(files);
            // Sorting by SortKey makes the fallback pick the first image in the same order the
            // list view uses.
            filesList = filesList.OrderBy(x => x.SortKey).ToList();

            // A fresh hidden marker is read for autoTargetPath, so the hiddenMarker field, which
            // belongs to the current folder, is not replaced.
            FileMarker markerHidden = new FileMarker(hiddenMarker.MarkerName);

            markerHidden.Read(autoTargetPath, filesList);

            if (filesList.Count == 0) {
                return null;
            }

            // return : 最初に見つかったHiddenマーキングされていない画像ファイル
            foreach (FileListElement elem in filesList) {
                if (!markerHidden.contains(elem.FileName)) {
                    fullPath = elem.FullPath;
                    break;
                }
            }

            return fullPath;
        }

        /// <summary>
        /// Loads fullPath into the box and sizes it. In AutoSize mode a non-animated image is
        /// redrawn at context.Scale and the box takes that size, so scrolling moves the box inside
        /// its parent. In other modes scale is 1 and the box fills the parent. A load failure
        /// leaves the box with no image. Example: an 800x600 JPEG at Scale 1.5 in AutoSize becomes
        /// a 1200x900 bitmap and box.
        /// </summary>
        public void DisplayPicture(PictureBox pictureBox, string fullPath) {
            // The no-image keyword leaves the current picture as it is.
            if (Emi2Context.NOIMAGE_PATH_KEYWORD.Equals(fullPath)) {
                Console.WriteLine("画像なし。");
                return;
            }
            FileInfo f = new FileInfo(fullPath);

            // PDFs are not rendered here; the box is cleared instead.
            if (f.Extension.ToUpper().Equals(".PDF"))
            {
                this.ClearPicture(pictureBox);
                return;
            }

            try {
                pictureBox.WaitOnLoad = true;
                pictureBox.Update();
                // Load(string) reads the file synchronously, so pictureBox.Image is set before the
                // size arithmetic below.
                pictureBox.Load(fullPath);

                double scale = context.Scale;
                if (pictureBox.SizeMode != PictureBoxSizeMode.AutoSize) {
                    scale = 1.0;
                }

                // The casts truncate: a 333 px side at Scale 1.5 gives 499.5, stored as 499.
                int targetWidth = (int)(pictureBox.Image.Width * scale);
                int targetHeight = (int)(pictureBox.Image.Height * scale);
                // Images that ImageAnimator can animate, such as multi-frame GIFs, are not
                // replaced by a scaled Bitmap, so they keep their native size and frames; the box
                // size below still uses the scaled numbers.
                if (!ImageAnimator.CanAnimate(pictureBox.Image)) {
                    Bitmap bmp = new Bitmap(pictureBox.Image, new Size(targetWidth, targetHeight));
                    pictureBox.Image = bmp;
                }

                if (pictureBox.SizeMode != PictureBoxSizeMode.AutoSize) {
                    pictureBox.Width = pictureBox.Parent.ClientRectangle.Width;
                    pictureBox.Height = pictureBox.Parent.ClientRectangle.Height;
                }
                else {
                    pictureBox.Width = targetWidth;
                    pictureBox.Height = targetHeight;
                }
            }
            catch {
                // On failure any partly loaded image is disposed and dropped, so Image is null
                // afterwards.
                Console.WriteLine("画像の表示に失敗しました。File = " + fullPath);
                if (pictureBox.Image != null) {
                    pictureBox.Image.Dispose();
                }
                pictureBox.Image = null;
            }
        }

        /// <summary>
        /// Disposes the current image, shows the loading image, forces a collection and repaints.
        /// It then leaves a 1x1 bitmap, so Image is not null after a clear and code that reads
        /// Image.Width or Height, such as OnMouseMove and ClipPicture, has a value to use.
        /// </summary>
        public void ClearPicture(PictureBox pictureBox) {
            if (pictureBox.Image != null) {
                pictureBox.Image.Dispose();
            }
            pictureBox.Image = null;
            LoadLoadingImage(pictureBox);
            GC.Collect();
            pictureBox.Refresh();
            pictureBox.Image = new Bitmap(1, 1);
        }

        /// <summary>
        /// Reloads the image path that the selected element's getImagePath returns, then clamps the
        /// box position, so a rescale cannot leave the picture scrolled past its edges.
        /// </summary>
        internal void RedrawPicture(ListBox fileListBox, PictureBox mainPictureBox) {
            FileListElement elem = (FileListElement)fileListBox.SelectedItem;
            this.DisplayPicture(mainPictureBox, elem.getImagePath());
            ClipPicture(mainPictureBox);
        }

        /// <summary>
        /// Up key. A selected directory, or a picture in a fit mode, moves the selection up. In
        /// AutoSize mode a picture already at its top (Location.Y ≥ 0) also moves the selection;
        /// otherwise the box moves down by half the container height, never past Y 0.
        /// </summary>
        internal void OnKeyUp(ListBox fileListBox, PictureBox mainPictureBox, bool toBookmark, bool toggleHidden) {

            if (fileListBox.Items.Count <= 0) {
                return;
            }
            int picY = mainPictureBox.Location.Y;
            int containerHeight = mainPictureBox.Parent.ClientRectangle.Height;

            FileListElement elem = GetCurrentElem(fileListBox);
            if (elem.IsDir) {
                //ディレクトリなら普通に移動
                this.OnKeyUp_ChangeSelected(fileListBox, mainPictureBox, toBookmark, toggleHidden);

            } else {

                // 画像表示の縮小モードなら無条件で上のアイテムに移動
                if (mainPictureBox.SizeMode != PictureBoxSizeMode.AutoSize) {
                    this.OnKeyUp_ChangeSelected(fileListBox, mainPictureBox, toBookmark, toggleHidden);

                }
                // 画像拡大表示かつ画像上端にいるなら上のファイルに移動
                else if (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize && picY >= 0) {
                    this.OnKeyUp_ChangeSelected(fileListBox, mainPictureBox, toBookmark, toggleHidden);

                }
                //画像拡大表示かつ画像上端にいないなら およそ1/2で上スクロール  
                else if (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize) {
                    // Example: with a container 600 high, a box at Y -700 moves to Y -400, and one
                    // at Y -200 would reach 100 and is held at 0.
                    int up_height = containerHeight / 2;
                    Point p = mainPictureBox.Location;
                    int new_y = p.Y + up_height;
                    if (new_y > 0) {
                        new_y = 0;
                    }
                    Point new_p = new Point(p.X, new_y);
                    mainPictureBox.Location = new_p;
                }
            }
        }

        /// <summary>
        /// Optionally toggles and saves the current item's hidden mark before moving, so marking
        /// and moving take one key press. Without toBookmark it moves one step up; with toBookmark
        /// it jumps to the nearest earlier item carrying a bookmark or an auto mark, and stays put
        /// when there is none. After a move the box returns to the top, and a scaled image taller
        /// than the container is shifted so its bottom edge shows.
        /// </summary>
        internal void OnKeyUp_ChangeSelected(
            ListBox fileListBox,
            PictureBox mainPictureBox,
            bool toBookmark,
            bool toggleHidden) {
            // ブックマーク指定時はマークアイテムにヒットするまで上のアイテムへ移動

            if (toggleHidden) {
                // forceOn false makes this a true toggle: a marked item is unmarked.
                this.ToggleHidden(fileListBox, false);
                this.hiddenMarker.Save(context.CurrentPath);
            }
            if (!toBookmark) {
                // 普通
                if (fileListBox.SelectedIndex - 1 >= 0) {
                    fileListBox.SelectedIndex -= 1;
                }
            }
            else {
                //　ブックマークにヒットするまで上へ移動
                int selectedIndex = fileListBox.SelectedIndex;
                // At the first item, or with no selection, there is nothing above, and the box
                // position is left unchanged.
                if (selectedIndex <= 0) {
                    return;
                }

                // マークが見つかるまで上へスクロール
                int targetIndex = -1;
                for (int i = selectedIndex - 1; i >= 0; i--) {
                    FileListElement elem = (FileListElement)fileListBox.Items[i];
                    // Auto-marked items count as stops too, so they act like bookmarks for
                    // jumping.
                    if ((bookmarkMarker.contains(elem.FileName)) || (this.autoMarker.contains(elem.FileName))) {
                        targetIndex = i;
                        break;
                    }
                }

                if (targetIndex < 0) {
                    return;
                }
                fileListBox.SelectedIndex = targetIndex;
            }
            // The plain branch reaches this point even at the top of the list, so the box is reset
            // even when the selection did not change.
            mainPictureBox.Location = new Point(0, 0);

            // 画像の中に下の一部が切れてた場合の対処
            FileListElement newElem = GetCurrentElem(fileListBox);
            // Directories and PDFs get no offset. Example: a 1000 px tall image at Scale 1.2 in a
            // 700 px container gives clipSize 1200 − 700 = 500 and Location Y -500.
            if (newElem != null && !newElem.IsDir && !newElem.FileName.ToUpper().EndsWith(".PDF")) {
                try {
                    // The file is opened only to read its height, and is released right after.
                    Bitmap bmpTarget = new Bitmap(newElem.FullPath);
                    int clipSize = 0;
                    if (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize) {
                        // clipSize stays 0 outside AutoSize, so fit modes keep the top-left
                        // position.
                        clipSize = (int)(bmpTarget.Height * context.Scale) - mainPictureBox.Parent.ClientRectangle.Height;
                    }
                    bmpTarget.Dispose();
                    if (clipSize > 0) {
                        mainPictureBox.Location = new Point(0, (-clipSize));
                    }
                }
                catch {
                    Console.WriteLine("画像の位置設定に失敗しました。[" + newElem.FullPath + "]");
                }
            }
        }

        //ペイン右下ボタンが押された時の処理
        internal void OnKeyDown(
            ListBox fileListBox,
            PictureBox mainPictureBox,
            bool toBookmark, bool toggleHidden) {
            // Down key, the counterpart of OnKeyUp. picY is how far the picture has been scrolled
            // (the negated Location.Y), and the bottom counts as reached once picY plus the
            // container height covers the image height.
            if (fileListBox.Items.Count <= 0) {
                return;
            }
            // A missing image counts as height 0, so the picture is treated as already at its
            // bottom and the selection moves.
            int picHeight = (mainPictureBox.Image != null) ? mainPictureBox.Image.Height : 0;
            Rectangle containerRange = mainPictureBox.Parent.ClientRectangle;
            int containerHeight = containerRange.Height;
            int picY = -mainPictureBox.Location.Y;
            int bottomOffsetY = picY + containerHeight;
            bool isImageBottom = bottomOffsetY >= picHeight;

            FileListElement elem = GetCurrentElem(fileListBox);
            if (elem.IsDir) {
                this.OnKeyDown_ChangeSelected(fileListBox, mainPictureBox, toBookmark, toggleHidden);
            }
            else {
                if (mainPictureBox.SizeMode != PictureBoxSizeMode.AutoSize) {
                    this.OnKeyDown_ChangeSelected(fileListBox, mainPictureBox, toBookmark, toggleHidden);
                }
                else if (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize && isImageBottom) {
                    this.OnKeyDown_ChangeSelected(fileListBox, mainPictureBox, toBookmark, toggleHidden);
                }
                else if (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize) {
                    int maxClipSize = picHeight - containerHeight;
                    Point p = mainPictureBox.Location;
                    int half_height = containerHeight / 2;
                    int new_y = 0;
                    // The step is half the container, but a step that would pass the last position
                    // snaps to -(picHeight − containerHeight). Example: image 2000, container 600,
                    // Y -1000: 1000 + 300 < 1400, so Y becomes -1300; from there 1300 + 300 ≥
                    // 1400, so Y snaps to -1400.
                    if (picY + half_height >= maxClipSize) {
                        new_y = -(picHeight - containerHeight);
                    }
                    else {
                        new_y = p.Y - half_height;
                    }
                    Point new_p = new Point(p.X, new_y);
                    mainPictureBox.Location = new_p;
                }
            }
        }

        /// <summary>
        /// Same toggle-then-move contract as OnKeyUp_ChangeSelected, downward. The box returns to
        /// the top only when the selection actually moves, and no bottom offset is applied, so the
        /// next image starts at its top edge.
        /// </summary>
        internal void OnKeyDown_ChangeSelected(
            ListBox fileListBox,
            PictureBox mainPictureBox,
            bool toBookmark,
            bool toggleHidden) {
            if (toggleHidden) {
                this.ToggleHidden(fileListBox, false);
                this.hiddenMarker.Save(context.CurrentPath);
            }
            if (!toBookmark) {
                // 普通
                if (fileListBox.SelectedIndex + 1 < fileListBox.Items.Count) {
                    fileListBox.SelectedIndex += 1;
                    mainPictureBox.Location = new Point(0, 0);
                }
            }
            else {
                //　ブックマークにヒットするまで下へ移動
                int selectedIndex = fileListBox.SelectedIndex;
                // Stops when nothing is selected; the lastIndex guard below covers an empty box.
                if (selectedIndex < 0) {
                    return;
                }

                int lastIndex = fileListBox.Items.Count - 1;
                if (lastIndex < 0) {
                    return;
                }

                // マークが見つかるまで下へスクロール
                int targetIndex = -1;
                for (int i = selectedIndex + 1; i <= lastIndex; i++) {
                    FileListElement elem = (FileListElement)fileListBox.Items[i];
                    // Bookmarked and auto-marked items both count as stops, matching the upward
                    // jump.
                    if ((this.bookmarkMarker.contains(elem.FileName)) || (this.autoMarker.contains(elem.FileName))) {
                        targetIndex = i;
                        break;
                    }
                }
                if (targetIndex < 0) {
                    return;
                }

                fileListBox.SelectedIndex = targetIndex;
                mainPictureBox.Location = new Point(0, 0);

            }
        }

        /// <summary>
        /// Left key. It goes to the parent folder when nothing is selected, a directory is
        /// selected, the box is in a fit mode, or an AutoSize picture is already at its left edge.
        /// In AutoSize mode it then also moves the box right by half the container width, clamped
        /// at X 0. Example: width 800, X -1000 becomes X -600.
        /// </summary>
        internal void OnKeyLeft(ListBox fileListBox, PictureBox mainPictureBox, TextBox textFilterBox, bool normalMode) {
            int containerWidth = mainPictureBox.Parent.ClientRectangle.Width;
            FileListElement elem = GetCurrentElem(fileListBox);

            // ディレクトリ選択中，画像表示の縮小モード，または画像拡大表示かつ画像左端にいるなら親ディレクトリに移動
            if (elem == null || elem.IsDir
                || mainPictureBox.SizeMode != PictureBoxSizeMode.AutoSize
                || (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize && mainPictureBox.Location.X >= 0)) {
                // The text filter is emptied first, and that empty string is what the parent
                // listing receives.
                textFilterBox.Text = "";
                this.ChangeToParentDirectory(fileListBox, textFilterBox.Text, normalMode);
            }

            //画像拡大表示なら およそ1/2で左スクロール  
            if (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize) {
                int left_width = containerWidth / 2;
                Point p = mainPictureBox.Location;
                int newLocation = p.X + left_width;
                if (newLocation > 0) {
                    newLocation = 0;

                }
                Point new_p = new Point(newLocation, p.Y);
                mainPictureBox.Location = new_p;
            }
        }

        /// <summary>
        /// Right key. A selected directory is opened through ChangeToSelectedDirectory after
        /// clearing the text filter. For a file in AutoSize mode that is not yet at its right edge,
        /// the box moves left by half the container width and snaps to -(picWidth − containerWidth)
        /// at the end. At the edge, or in a fit mode, nothing happens.
        /// </summary>
        internal void OnKeyRight(ListBox fileListBox, PictureBox mainPictureBox, TextBox textFilterBox, bool normalMode) {

            if (fileListBox.Items.Count <= 0) {
                return;
            }
            int picWidth = (mainPictureBox.Image != null) ? mainPictureBox.Image.Width : 0;
            int containerWidth = mainPictureBox.Parent.ClientRectangle.Width;
            int picX = -mainPictureBox.Location.X;
            int rightOffsetX = picX + containerWidth;

            bool isImageRightEnd = rightOffsetX >= picWidth;

            // ディレクトリ選択中ならディレクトリに移動
            FileListElement elem = GetCurrentElem(fileListBox);

            if (elem.IsDir) {
                textFilterBox.Text = "";
                this.ChangeToSelectedDirectory(fileListBox, textFilterBox.Text, normalMode);
                return;
            }

            //画像拡大表示かつ画像右端にいないなら およそ1/2で右スクロール  
            if (mainPictureBox.SizeMode == PictureBoxSizeMode.AutoSize && !isImageRightEnd) {
                int maxClipSize = picWidth - containerWidth;
                Point p = mainPictureBox.Location;
                int half_width = containerWidth / 2;
                int new_x = 0;
                // Example: image 2000 wide, container 800, X 0: picX 0 and 0 + 400 < 1200, so X
                // becomes -400.
                if (picX + half_width >= maxClipSize) {
                    new_x = -(picWidth - containerWidth);
                }
                else {
                    new_x = p.X - half_width;
                }
                Point new_p = new Point(new_x, p.Y);
                mainPictureBox.Location = new_p;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or the item is not a FileListElement, so callers
        /// test once instead of casting.
        /// </summary>
        public FileListElement GetCurrentElem(ListBox fileListBox) {
            object obj = fileListBox.SelectedItem;
            if (!(obj is FileListElement)) {
                return null;
            }
            return (FileListElement)obj;
        }

        //ペイン左下ボタンが押された時の処理
        internal void OnKeySpace(ListBox fileListBox, PictureBox mainPictureBox, SplitContainer splitContainer) {
            // For a directory, the path shown is its cached DirImagePath, which stays null until
            // OnSelectedDirectory has run for that element.
            FileListElement elem = (FileListElement)fileListBox.SelectedItem;
            string path = elem.FullPath;
            if (elem.IsDir) {
                path = elem.DirImagePath;
            }

            // A null path or the no-image keyword clears the box first.
            if (path == null || Emi2Context.NOIMAGE_PATH_KEYWORD.Equals(path)) {
                this.ClearPicture(mainPictureBox);
            }

            // Zoom switches to AutoSize; any other mode switches to Zoom sized to Panel2. The
            // position is reset before reloading, so DisplayPicture sizes the picture for the new
            // mode.
            if (mainPictureBox.SizeMode == PictureBoxSizeMode.Zoom) {
                mainPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            }
            else {
                mainPictureBox.Width = splitContainer.Panel2.ClientRectangle.Width;
                mainPictureBox.Height = splitContainer.Panel2.ClientRectangle.Height;
                mainPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            }
            mainPictureBox.Location = new Point(0, 0);
            this.DisplayPicture(mainPictureBox, path);
        }

        // カレントディレクトリを選択する
        internal void SelectCurrentDirectory(ListBox fileListBox, string filterString) {
            // Opens a folder picker preset to the selected directory, to the folder of a selected
            // file, or to the process working directory when nothing is selected.
            FolderBrowserDialog f = new FolderBrowserDialog();
            FileListElement elem = (FileListElement)fileListBox.SelectedItem;
            string selectedPath = Directory.GetCurrentDirectory();
            if (elem != null) {
                if (elem.FullPath != null) {
                    selectedPath = elem.FullPath;
                    // ファイルの場合はディレクトリに移動
                    if (!(elem.IsDir)) {
                        FileInfo info = new FileInfo(elem.FullPath);
                        selectedPath = info.Directory.FullName;
                    }
                }
            }

            f.SelectedPath = selectedPath;

            // ディレクトリ選択画面を開く
            if (f.ShowDialog().Equals(DialogResult.OK)) {
                // On OK the return stack is emptied, so a later parent move in auto mode pops
                // nothing from the old location. The chosen folder is then listed with no
                // preferred selection.
                this.context.ReturnPathStack.Clear();
                context.CurrentPath = f.SelectedPath;
                // 選択したディレクトリの画像を表示する
                this.OnChangeDirectory(f.SelectedPath, fileListBox, null, filterString);
            }
        }

        /// <summary>
        /// Drags the picture with the left button in every mode except Zoom. It uses screen cursor
        /// coordinates and the previous point kept in context.prevPoint.
        /// </summary>
        internal void OnMouseMove(PictureBox mainPictureBox, MouseEventArgs e) {
            if (mainPictureBox.SizeMode == PictureBoxSizeMode.Zoom) {
                return;
            }

            // image size
            int iw = mainPictureBox.Image.Width;
            int ih = mainPictureBox.Image.Height;
            // container size
            int cw = mainPictureBox.Parent.ClientRectangle.Width;
            int ch = mainPictureBox.Parent.ClientRectangle.Height;

            int offWidth = cw - iw;
            int offHeight = ch - ih;

            Point currentPoint = Cursor.Position;
            int currentX = currentPoint.X;
            int currentY = currentPoint.Y;

            // Control.MouseButtons reads the current button state, so a move without the left
            // button only updates prevPoint below.
            if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left) {
                int distanceX = currentX - context.prevPoint.X;
                int distanceY = currentY - context.prevPoint.Y;
                int picX = mainPictureBox.Location.X + distanceX;
                int picY = mainPictureBox.Location.Y + distanceY;
                // Each axis is clamped to [container − image, 0], lower bound first, so the
                // picture edge cannot enter the container. Example: a 1200x900 image in 800x600
                // gives X in [-400, 0] and Y in [-300, 0]. If the image is smaller than the
                // container the lower bound is positive and the second clamp pins the axis at 0.
                if (picX < offWidth) {
                    picX = offWidth;
                }
                if (picY < offHeight) {
                    picY = offHeight;
                }

                if (picX > 0) {
                    picX = 0;
                }
                if (picY > 0) {
                    picY = 0;
                }

                Point p = new Point(picX, picY);
                mainPictureBox.Location = p;

            }
            // prevPoint is updated on every move, pressed or not, so a drag starts from the
            // cursor's position at the last move event.
            context.prevPoint = new Point(currentX, currentY);
        }

        /// <summary>
        /// Applies the same clamp as a drag, without moving first; after a reload or rescale it
        /// pulls the box back inside [container − image, 0].
        /// </summary>
        public void ClipPicture(PictureBox mainPictureBox) {
            if (mainPictureBox.SizeMode == PictureBoxSizeMode.Zoom) {
                return;
            }

            // image size
            int iw = mainPictureBox.Image.Width;
            int ih = mainPictureBox.Image.Height;
            // container size
            int cw = mainPictureBox.Parent.ClientRectangle.Width;
            int ch = mainPictureBox.Parent.ClientRectangle.Height;

            int offWidth = cw - iw;
            int offHeight = ch - ih;

            int picX = mainPictureBox.Location.X;
            int picY = mainPictureBox.Location.Y;

            if (picX < offWidth) {
                picX = offWidth;
            }
            if (picY < offHeight) {
                picY = offHeight;
            }

            if (picX > 0) {
                picX = 0;
            }
            if (picY > 0) {
                picY = 0;
            }

            Point p = new Point(picX, picY);
            mainPictureBox.Location = p;
        }

        // 選択しているアイテムをリネームする
        internal async void RenameItem(ListBox fileListBox, PictureBox pictureBox, string filterString) {
            // Renames the selected file or directory through FilenameDialog, moves the marks that
            // refer to the old name, and re-lists the folder with the renamed item selected. As an
            // async void method it returns to its caller at the first await.
            FileListElement elem = GetCurrentElem(fileListBox);
            if (elem == null) {
                return;
            }

            // A shortcut's FileName is a marker key of the form folder + separator + name, not a
            // file in this folder, so renaming it is refused.
            if (shortcutMarker.contains(elem.FileName)) {
                MessageBox.Show("ショートカットはリネームできません。");
                return;
            }

            string prevFilename = elem.FileName;
            string afterFilename = elem.FileName;

            if (elem.IsDir) {
                string targetDirPath = elem.FullPath;
                if (targetDirPath == null) {
                    return;
                }

                DirectoryInfo dirInfo = new DirectoryInfo(targetDirPath);
                DirectoryInfo parentDir = dirInfo.Parent;

                if (!dirInfo.Exists) {
                    return;
                }

                // ファイル名入力画面を表示
                FilenameDialog dialog = new FilenameDialog();
                dialog.filename = dirInfo.Name;
                if (dialog.ShowDialog() == DialogResult.OK) {

                    afterFilename = dialog.filename;

                    // The new path joins the parent with the typed name. An unchanged name skips
                    // MoveTo but still runs the marker update and the reload.
                    string newFullPath = dirInfo.Parent.FullName + Path.DirectorySeparatorChar + dialog.filename;

                    // リネーム後に親ディレクトリ名を表示する
                    string parentFullPath = parentDir.FullName;
                    if (parentFullPath == null) {
                        parentFullPath = dirInfo.FullName;
                    }
                    // リネーム実行し
                    try {

                        // まずは画像を解放
                        this.LoadLoadingImage(pictureBox);
                        // The loading image has replaced the old one, a collection is forced and
                        // 100 ms pass before MoveTo, so the previous picture object is already
                        // disposed when the folder is moved.
                        GC.Collect();
                        await Task.Delay(100);

                        if (!newFullPath.Equals(dirInfo.FullName)) {
                            dirInfo.MoveTo(newFullPath);
                        }

                        // Directory items other than shortcuts come from listing
                        // context.CurrentPath, so that folder holds their marks.
                        this.UpdateFileMarkers(context.CurrentPath, prevFilename, afterFilename);

                    }
                    catch {
                        // After a failure the reload below still asks for the typed name; if no
                        // item matches, OnChangeDirectory selects the first item.
                        MessageBox.Show("ディレクトリ名を変更できませんでした。[" + newFullPath);
                    }

                    // リネームの対象となったディレクトリにフォーカスする
                    this.OnChangeDirectory(parentFullPath, fileListBox, Emi2Context.MakeDirDisplayName(dialog.filename), filterString);
                }
            }
            else {

                // The file branch follows the directory one, but it selects the typed name
                // directly where the directory branch passes it through MakeDirDisplayName.
                string targetFilePath = elem.FullPath;
                if (targetFilePath == null) {
                    return;
                }
                FileInfo fileInfo = new FileInfo(targetFilePath);
                DirectoryInfo dirInfo = fileInfo.Directory;

                // ファイル名入力画面を表示
                FilenameDialog dialog = new FilenameDialog();
                dialog.filename = fileInfo.Name;
                if (dialog.ShowDialog() == DialogResult.OK) {

                    // まずは画像を解放
                    this.LoadLoadingImage(pictureBox);

                    afterFilename = dialog.filename;

                       string newFullPath = dirInfo.FullName + Path.DirectorySeparatorChar + dialog.filename;

                    GC.Collect();
                    await Task.Delay(100);

                    // リネーム実行し
                    try {
                        // The same-path check lets an unchanged name reach the marker update
                        // without calling MoveTo.
                        if (!newFullPath.Equals(targetFilePath)) {
                            fileInfo.MoveTo(newFullPath);
                        }
                        // markerのファイル名更新
                        this.UpdateFileMarkers(context.CurrentPath, prevFilename, afterFilename);
                    }
                    catch {
                        MessageBox.Show("ファイル名を変更できませんでした。[" + newFullPath);
                    }

                    // ディレクトリ移動
                    this.OnChangeDirectory(dirInfo.FullName, fileListBox, dialog.filename, filterString);
                }
            }
        }

        // markerのファイル名更新
        internal void UpdateFileMarkers(string targetPath, string prevFilename, string afterFilename) {

            // Moves the bookmark, hidden and auto entries from prevFilename to afterFilename,
            // renames the stored element, and saves each marker that changed to targetPath.
            // Shortcut keys of the form child + separator + name whose child part is the old name
            // are rewritten to the new one. Example: renaming folder b turns shortcut b\c.jpg into
            // x\c.jpg with FullPath targetPath\x\c.jpg.
            FileListElement bookmarkTargetElem = bookmarkMarker.contains(prevFilename)
                ? bookmarkMarker.MarkMap[prevFilename]
                : null;

            if (bookmarkTargetElem != null) {
                bookmarkMarker.MarkMap.Remove(prevFilename);
                bookmarkTargetElem.FileName = afterFilename;
                bookmarkMarker.MarkMap.Add(afterFilename, bookmarkTargetElem);
                bookmarkMarker.Save(targetPath);
            }

            FileListElement hiddenTargetElem = hiddenMarker.contains(prevFilename)
                ? hiddenMarker.MarkMap[prevFilename]
                : null;

            if (hiddenTargetElem != null) {
                hiddenMarker.MarkMap.Remove(prevFilename);
                hiddenTargetElem.FileName = afterFilename;
                hiddenMarker.MarkMap.Add(afterFilename, hiddenTargetElem);
                hiddenMarker.Save(targetPath);
            }

            FileListElement autoTargetElem = autoMarker.contains(prevFilename)
                ? autoMarker.MarkMap[prevFilename]
                : null;

            if (autoTargetElem != null) {
                autoMarker.MarkMap.Remove(prevFilename);
                autoTargetElem.FileName = afterFilename;
                autoMarker.MarkMap.Add(afterFilename, autoTargetElem);
                autoMarker.Save(targetPath);
            }

            // The map is changed inside the loop, so the loop walks a copied list of its keys.
            foreach (string key in shortcutMarker.MarkMap.Keys.ToList()) {

                FileListElement shortcutTargetElem = shortcutMarker.MarkMap[key];
                string prevPrefix = prevFilename + Path.DirectorySeparatorChar;
                if (shortcutTargetElem.FileName.StartsWith(prevPrefix)) {

                    // ベースアイテムが一致するので，ショートカットアイテムを変更する
                    shortcutTargetElem.FileName = afterFilename + Path.DirectorySeparatorChar + shortcutTargetElem.FileName.Substring(prevPrefix.Length);
                    shortcutTargetElem.FullPath = targetPath + Path.DirectorySeparatorChar + shortcutTargetElem.FileName;
                    // Clearing DirImagePath makes the next OnSelectedDirectory search again under
                    // the new path, and updateSortKey is called after the FileName change.
                    shortcutTargetElem.DirImagePath = null;
                    shortcutTargetElem.updateSortKey();
                    shortcutMarker.MarkMap.Remove(key);
                    shortcutMarker.MarkMap.Add(shortcutTargetElem.FileName, shortcutTargetElem);
                }
            }
            // The shortcut marker is saved even when no key matched.
            shortcutMarker.Save(targetPath);
        }


        // listboxで選択しているファイル/ディレクトリを削除する
        internal void DeleteItem(ListBox fileListBox, PictureBox pictureBox, string filterString) {
            // Shortcut entries get their own confirmation and lose only their marker entry;
            // anything else is deleted from disk after its own confirmation.
            FileListElement elem = GetCurrentElem(fileListBox);
            if (elem == null) {
                return;
            }

            // 削除対象がショートカットであった場合，確認ダイアログを別に表示する
            if (shortcutMarker.contains(elem.FileName)) {
                if (MessageBox.Show("ショートカット[" + elem.FileName + "]を削除しますか？"
                    + "\nショートカットだけが削除され、ファイル・ディレクトリの実体は削除されません。", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes) {
                    return;
                }
                this.doDeleteShortCut(fileListBox, pictureBox, elem, filterString);
                return;
            }

            // ファイル削除確認ダイアログを表示
            if (MessageBox.Show("[" + elem.FileName + "]を削除しますか？", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes) {
                return;
            }

            // 対象がファイル・ディレクトリの場合
            doDeleteFileOrDirectory(fileListBox, pictureBox, elem, filterString);
        }

        // 対象のファイル・ディレクトリを削除する
        internal async void doDeleteFileOrDirectory(ListBox fileListBox, PictureBox pictureBox, FileListElement elem, string filterString) {
            // 選択しているindexを保存する
            int selectedIndex = fileListBox.SelectedIndex;

            // 以降，システム内で選択状態にさせないためにいったん全て非選択状態にする
            fileListBox.SelectedIndex = -1;
            fileListBox.Items.Remove(selectedIndex);

            // 画像を消す
            this.LoadLoadingImage(pictureBox);
            // The loading image, the forced collection and the 100 ms wait all happen before the
            // delete, so the displayed picture object is disposed by then.
            GC.Collect();
            await Task.Delay(100);

            // deleteDir and deleteFile return false only when the delete itself throws; a null
            // path, or a directory already gone, counts as success.
            bool isSuccess = false;
            if (elem.IsDir) {
                isSuccess = this.deleteDir(elem);
            }
            else {
                isSuccess = this.deleteFile(elem);
            }

            if (!isSuccess) {
                MessageBox.Show("削除処理中にエラーが発生しました。[" + elem.FullPath + "]");
            }

            // 削除したファイルの次に指定したindexにする
            OnChangeDirectory(context.CurrentPath, fileListBox, null, filterString);

            // After the reload the old index is kept when it is still in range, else the last item
            // is selected. This overrides the first-item choice OnChangeDirectory made for a null
            // name. Example: deleting index 4 of 5 leaves 4 items, and index 3 is selected.
            if (selectedIndex < fileListBox.Items.Count) {
                fileListBox.SelectedIndex = selectedIndex;
            }
            else {
                if (fileListBox.Items.Count > 0) {
                    fileListBox.SelectedIndex = fileListBox.Items.Count - 1;
                }
            }
        }


        // 対象のショートカットを削除する
        internal async void doDeleteShortCut(ListBox fileListBox, PictureBox pictureBox, FileListElement elem, string filterString) {
            // 選択しているindexを保存する
            int selectedIndex = fileListBox.SelectedIndex;

            // 画像を消す
            fileListBox.Items.Remove(selectedIndex);
            this.LoadLoadingImage(pictureBox);
            GC.Collect();
            await Task.Delay(100);

            // Only the current folder's marker entry is removed and saved; the file or folder it
            // points to stays.
            if (!this.deleteShortCut(elem)) {
                MessageBox.Show("ショートカットの削除処理中にエラーが発生しました。[" + elem.FullPath + "]");
            }

            // 再度表示しなおし
            OnChangeDirectory(context.CurrentPath, fileListBox, null, filterString);

            if (selectedIndex < fileListBox.Items.Count) {
                fileListBox.SelectedIndex = selectedIndex;
            }
            else {
                if (fileListBox.Items.Count > 0) {
                    fileListBox.SelectedIndex = fileListBox.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Deletes the file, then drops its bookmark and saves the bookmark marker for the current
        /// folder.
        /// </summary>
        private bool deleteFile(FileListElement elem) {
            string fileName = elem.FileName;

            string targetFilePath = elem.FullPath;
            if (targetFilePath == null) {
                // A null path returns true without touching the disk or the marks.
                return true;
            }
            FileInfo fileInfo = new FileInfo(targetFilePath);

            try {
                fileInfo.Delete();
            }
            catch {
                return false;
            }

            // ブックマーク登録情報を削除する
            if (bookmarkMarker.contains(fileName)) {
                bookmarkMarker.MarkMap.Remove(fileName);

                // ブックマーク情報を再保存
                bookmarkMarker.Save(context.CurrentPath);
            }

            return true;

        }

        /// <summary>
        /// Deletes the directory with its contents (the true argument), then drops its bookmark the
        /// same way deleteFile does. A missing directory is reported as success and its marks are
        /// left as they are.
        /// </summary>
        private bool deleteDir(FileListElement elem) {
            string fileName = elem.FileName;

            string targetDirPath = elem.FullPath;
            if (targetDirPath == null) {
                return true;
            }
            DirectoryInfo targetDir = new DirectoryInfo(targetDirPath);

            if (!targetDir.Exists) {
                return true;
            }

            //フォルダが存在していたら削除(再帰的に削除するためSubdirもチェック)
                           try {
                targetDir.Delete(true);
            }
            catch {
                return false;
            }

            // ブックマーク登録情報を削除する
            if (bookmarkMarker.contains(fileName)) {
                bookmarkMarker.MarkMap.Remove(fileName);

                // ブックマーク情報を再保存
                bookmarkMarker.Save(context.CurrentPath);
            }

            return true;

        }

        /// <summary>
        /// Returns false when the name is not a shortcut key in the current folder's marker;
        /// callers report that as an error.
        /// </summary>
        internal bool deleteShortCut(FileListElement elem) {
            string fileName = elem.FileName;

            if (shortcutMarker.contains(fileName)) {
                shortcutMarker.MarkMap.Remove(fileName);

                // ショートカット情報を再保存
                shortcutMarker.Save(context.CurrentPath);
            }
            else {
                return false;
            }
            return true;
        }

        internal async void DeleteHiddenMarks(ListBox fileListBox, PictureBox pictureBox, string filterString) {
            // Deletes every hidden-marked item of the current folder after one confirmation.
            // Entries whose name is also a shortcut key go to deleteShortCut, so only their marker
            // entry is removed. Other files and directories are deleted directly, and failures are
            // counted and logged rather than stopping the loop.
            if (hiddenMarker.MarkMap.Count == 0) {
                MessageBox.Show("Hiddenとしてマークされたアイテムがありません。");
                return;
            }

            // ファイル削除確認ダイアログを表示
            if (MessageBox.Show("Hiddenとしてマークされたアイテム（" + hiddenMarker.MarkMap.Count.ToString()  + "件）を一括削除しますか", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes) {
                return;
            }

            // 選択しているindexを保存する
            int selectedIndex = fileListBox.SelectedIndex;

            // 画像を消す
            ClearPicture(pictureBox);

            fileListBox.Items.Remove(selectedIndex);

            // The loading image, the forced collection and the 100 ms wait come before any delete.
            this.LoadLoadingImage(pictureBox);
            GC.Collect();
            await Task.Delay(100);

            // Files are handled before directories; both lists come from the hidden marker as it
            // was before this call.
            List<FileListElement> hiddenFileElems = hiddenMarker.GetFileElementList();
            List<FileListElement> hiddenDirElems = hiddenMarker.GetDirElementList();

            int cntShortCutFailed = 0;
            int cntDeleteFileFailed = 0;
            foreach (FileListElement eachFile in hiddenFileElems) {
                if (shortcutMarker.contains(eachFile.FileName)) {
                    // ショートカットの場合
                    if (!this.deleteShortCut(eachFile)) {
                        Console.WriteLine("[error] ショートカット削除に失敗 : " + eachFile.FullPath );
                        cntShortCutFailed++;
                    }
                }
                else {
                    FileInfo fileInfo = new FileInfo(eachFile.FullPath);
                    // Files already gone are skipped without counting a failure.
                    if (fileInfo.Exists) {
                        try {
                            fileInfo.Delete();
                        }
                        catch {
                            Console.WriteLine("[error] ファイル削除に失敗 : " + eachFile.FullPath);
                            cntDeleteFileFailed++;
                        }
                    }
                }

            }

            int cntDeleteDirFailed = 0;
            foreach (FileListElement eachDir in hiddenDirElems) {
                if (shortcutMarker.contains(eachDir.FileName)) {
                    // ショートカットの場合
                    if (!this.deleteShortCut(eachDir)) {
                        Console.WriteLine("[error] ショートカット削除に失敗 : " + eachDir.FullPath );
                        cntShortCutFailed++;
                    }
                    continue;
                }

                DirectoryInfo targetDir = new DirectoryInfo(eachDir.FullPath);
                if (targetDir.Exists) {
                    try {
                        targetDir.Delete(true);
                    }
                    catch {
                        Console.WriteLine("[error] ディレクトリ削除に失敗 : " + eachDir.FullPath);
                        cntDeleteDirFailed++;
                    }
                }
            }

            // The summary appears only when a file or directory failed; shortcut failures are
            // included in its text but do not trigger it alone.
            if (cntDeleteFileFailed > 0 || cntDeleteDirFailed > 0) {
                MessageBox.Show("削除処理中にエラーが発生しました。" +
                    "ファイル：" + cntDeleteFileFailed.ToString() + "件，" +
                    "ディレクトリ：" + cntDeleteDirFailed.ToString() + "件，" +
                    "ショートカット：" + cntShortCutFailed.ToString() + "件");
            }

            // 再度表示しなおし
            OnChangeDirectory(context.CurrentPath, fileListBox, null, filterString);

            // These saves run after OnChangeDirectory has re-read the three markers for the
            // current folder.
            this.bookmarkMarker.Save(context.CurrentPath);
            this.hiddenMarker.Save(context.CurrentPath);
            this.autoMarker.Save(context.CurrentPath);
        }

        /// <summary>
        /// Disposes and drops the current image, then loads the placeholder from context.AppPath
        /// joined with IMAGELOADING_PATH. Rename, delete and ClearPicture use it so the previous
        /// picture object is gone first.
        /// </summary>
        private void LoadLoadingImage(PictureBox pictureBox) {
            if (pictureBox.Image != null) {
                pictureBox.Image.Dispose();
                pictureBox.Image = null;
            }
            pictureBox.Load(context.AppPath + Path.DirectorySeparatorChar + Emi2Context.IMAGELOADING_PATH);
        }

        // 強制リロードする
        internal void Reload(ListBox fileListBox, string filterString) {

            // Re-lists the current folder, keeping the selected item by display name; the filter
            // toggles below call it after changing a setting.
            string selectedItemDispName = null;
            FileListElement elemSelected = GetCurrentElem(fileListBox);
            if (elemSelected != null) {
                selectedItemDispName = elemSelected.DisplayName;
            }

            // リロードの時はカレントディレクトリを再取得する
            string currentDir = context.CurrentPath;

            // 再度表示しなおし
            this.OnChangeDirectory(currentDir, fileListBox, selectedItemDispName, filterString);
        }

        //ブックマークのON/OFF
        internal void ToggleBookmark(ListBox fileListBox, bool forceOn) {
            // Adds a bookmark for the selected item, or removes an existing one unless forceOn is
            // set, in which case the mark stays. The map changes in memory only; SaveBookmark
            // writes it to the current folder.
            FileListElement elem = fileListBox.SelectedItem as FileListElement;
            if (elem == null) {
                return;
            }

            string fileName = elem.FileName;
            // forceがfalseでブックマーク済みなら消す
            if (bookmarkMarker.contains(fileName)) {
                if (!forceOn) {
                    bookmarkMarker.MarkMap.Remove(fileName);
                    return;
                }
            }
            else {
                bookmarkMarker.MarkMap.Add(fileName, elem);
            }
        }

        //HiddenマークのON/OFF
        internal void ToggleHidden(ListBox fileListBox, bool forceOn) {
            // Same contract as ToggleBookmark for hidden marks. The key handlers save right after
            // calling it; other callers can use SaveHiddenMark.
            FileListElement elem = fileListBox.SelectedItem as FileListElement;
            if (elem == null) {
                return;
            }

            string fileName = elem.FileName;
            // forceがfalseでマーク済みなら消す
            if (hiddenMarker.contains(fileName)) {
                if (!forceOn) {
                    hiddenMarker.MarkMap.Remove(fileName);
                    return;
                }
            }
            else {
                hiddenMarker.MarkMap.Add(fileName, elem);
            }
        }

        // マークされているアイテムにマークを付ける処理
        internal void OnDrawListBoxItem(object sender, DrawItemEventArgs e) {
            // Owner-draw handler for the list. Marks are tested in sequence, and a later one
            // overrides an earlier colour: shortcut light green, then hidden gray, then bookmark
            // yellow, then auto green. A selected row uses the highlight colour with white text.
            // Example: an item both hidden and bookmarked draws yellow.
            if (sender == null) {
                return;
            }
            if (!(sender is ListBox)) {
                return;
            }
            ListBox l = (ListBox)sender;

            if (e.Index < 0) {
                return;
            }
            if (l.Items[e.Index] == null) {
                return;
            }
            if (!(l.Items[e.Index] is FileListElement)) {
                return;
            }

            FileListElement elem = (FileListElement)l.Items[e.Index];
            bool targetBookmarkMarker = bookmarkMarker.contains(elem.FileName);
            bool targetHiddenMarker = hiddenMarker.contains(elem.FileName);
            bool targetAutoDirMarker = autoMarker.contains(elem.FileName);
            bool targetShortcutMarker = shortcutMarker.contains(elem.FileName);


            Color backColor = Color.FromArgb(255, 255, 255);
            // The stock brushes are shared and need no disposing.
            Brush foreBrush = Brushes.Black;
            if (targetShortcutMarker) {
                backColor = Color.FromArgb(192, 255, 192);
                foreBrush = Brushes.Black;
            }
            if (targetHiddenMarker) {
                backColor = Color.Gray;
                foreBrush = Brushes.Black;
            }
            if (targetBookmarkMarker) {
                backColor = Color.FromArgb(255, 255, 128);
                foreBrush = Brushes.Black;
            }
            if (targetAutoDirMarker) {
                backColor = Color.FromArgb(0, 128, 0);
                foreBrush = Brushes.Black;
            }

            if ((e.State & DrawItemState.Selected) != 0) {
                // selected
                foreBrush = Brushes.White;
                backColor = SystemColors.Highlight;
            }

            // DrawItemEventArgsEx is built with the chosen back colour and the four mark flags;
            // its background, then the DisplayName text, then its focus rectangle are drawn in
            // that order.
            DrawItemEventArgsEx exInfo = new DrawItemEventArgsEx(
                e.Graphics,
                e.Font,
                e.Bounds,
                e.Index,
                e.State,
                e.ForeColor,
                backColor,
                targetBookmarkMarker,
                targetHiddenMarker,
                targetAutoDirMarker,
                targetShortcutMarker);

            exInfo.DrawBackground();
            exInfo.Graphics.DrawString(
                elem.DisplayName,
                exInfo.Font,
                foreBrush,
                exInfo.Bounds,
                StringFormat.GenericDefault);
            exInfo.DrawFocusRectangle();
        }


        // ディレクトリリスト・ブックマークモードの切り替え
        internal void ToggleBookmarkedDirMode(ListBox fileListBox, bool bookmarked, string filterString) {
            // Two-state toggle. From ALL it goes to BOOKMARKED or NOT_BOOKMARKED as the bookmarked
            // flag says; from either filtered state it returns to ALL whatever the flag. The list
            // is reloaded so the new filter applies at once.
            if (context.DirFilter == Emi2Context.FileListFilterType.ALL) {
                if (bookmarked) {
                    context.DirFilter = Emi2Context.FileListFilterType.BOOKMARKED;
                }
                else {
                    context.DirFilter = Emi2Context.FileListFilterType.NOT_BOOKMARKED;
                }
            }
            else {
                context.DirFilter = Emi2Context.FileListFilterType.ALL;
            }
            this.Reload(fileListBox, filterString);
        }

        // ファイルリスト・ブックマークモードの切り替え
        internal void ToggleBookmarkedFileMode(ListBox fileListBox, bool bookmarked, string filterString) {
            // Same toggle for files, driving FilterFileList.
            if (context.FileFilter == Emi2Context.FileListFilterType.ALL) {
                if (bookmarked) {
                    context.FileFilter = Emi2Context.FileListFilterType.BOOKMARKED;
                }
                else {
                    context.FileFilter = Emi2Context.FileListFilterType.NOT_BOOKMARKED;
                }
            }
            else {
                context.FileFilter = Emi2Context.FileListFilterType.ALL;
            }
            this.Reload(fileListBox, filterString);
        }

        // Hiddenアイテムフィルターの切り替え
        internal void ToggleHiddenFileMode(ListBox fileListBox, bool marked, string filterString) {
            // Same toggle for hidden marks, where BOOKMARKED shows only hidden-marked items and
            // NOT_BOOKMARKED hides them.
            if (context.HiddenFilter == Emi2Context.FileListFilterType.ALL) {
                if (marked) {
                    context.HiddenFilter = Emi2Context.FileListFilterType.BOOKMARKED;
                }
                else {
                    context.HiddenFilter = Emi2Context.FileListFilterType.NOT_BOOKMARKED;
                }
            }
            else {
                context.HiddenFilter = Emi2Context.FileListFilterType.ALL;
            }
            this.Reload(fileListBox, filterString);
        }


        // ブックマークを現在のディレクトリにセーブする
        public void SaveBookmark() {
            // Writes the in-memory bookmarks to the current folder; ToggleBookmark does not save
            // on its own.
            this.bookmarkMarker.Save(context.CurrentPath);
        }

        // Hiddenマークを現在のディレクトリにセーブする
        public void SaveHiddenMark() {
            // Writes the in-memory hidden marks to the current folder.
            this.hiddenMarker.Save(context.CurrentPath);
        }

        // 自動ディレクトリのON/OFF
        internal void ToggleAutoDir(ListBox fileListBox) {
            // Keeps at most one auto mark of each kind per folder. All marks of the same kind as
            // the selection, directory or file, are removed, then the selection is marked unless
            // it was marked before, so a second press unmarks it. A directory mark and a file mark
            // can coexist. Example: with dir a marked, toggling dir b leaves only b; toggling b
            // again leaves no directory mark.
            if (fileListBox.SelectedIndex < 0) {
                return;
            }
            FileListElement selectedElement = (FileListElement)fileListBox.SelectedItem;
            if (selectedElement == null) {
                return;
            }

            string fileName = selectedElement.FileName;

            bool myselfMarked = autoMarker.contains(fileName);

            // 自分自身を含めて，単独ディレクトリ優先設定はディレクトリ1件にしかない
            // だから，マークしているディレクトリを一度削除してから，自分自身のマークを調整する．
            this.autoMarker.MarkMap.Keys.ToList().ForEach(key =>
            {

                // ディレクトリ/ファイルが合っているとき
                if (this.autoMarker.MarkMap[key].IsDir == selectedElement.IsDir)
                {
                    this.autoMarker.MarkMap.Remove(key);
                }
            });

            // 自分自身がマークされていなかった場合はここでマークを追加
            if (!myselfMarked)
            {
                // The mark is saved to the current folder at once, unlike bookmark and hidden
                // toggles.
                autoMarker.MarkMap.Add(fileName, selectedElement);
            }

            // 自動ディレクトリ情報の保存
            autoMarker.Save(context.CurrentPath);

            // カレントディレクトリを変えちゃうのでスタック情報はクリアする
            if (selectedElement.IsDir)
            {
                // Changing a directory mark changes where auto descents lead, and the return stack
                // is cleared along with it.
                context.ReturnPathStack.Clear();
            }

            // listboxの再表示
            fileListBox.Refresh();

        }

        // ショートカットディレクトリ情報を親ディレクトリに設定する
        internal void MakeShortCut(ListBox fileListBox) {
            // Records the selected item as a shortcut in the parent folder's marker. The key is
            // the current folder's name + separator + the item name, and the full path leads back
            // to the item. Example: at C:\a\b selecting c.jpg writes key b\c.jpg with path
            // C:\a\b\c.jpg into C:\a's marker. At a root nothing is written.
            if (fileListBox.SelectedItem == null) {
                return;
            }

            FileListElement selectedElement = (FileListElement)fileListBox.SelectedItem;
            DirectoryInfo me = new DirectoryInfo(context.CurrentPath);
            DirectoryInfo parent = me.Parent;

            if (parent == null) {
                return;
            }

            // This local marker hides the field of the same name, so the field, which holds the
            // current folder's shortcuts, stays as it was.
            FileMarker shortcutMarker = new FileMarker(this.shortcutMarker.MarkerName);
            shortcutMarker.Read(parent.FullName, null);

            string fileName = me.Name + Path.DirectorySeparatorChar + selectedElement.FileName;
            string fullPath = parent.FullName + Path.DirectorySeparatorChar + fileName;

            FileListElement shortcutDir = new FileListElement(selectedElement.IsDir, fileName, fullPath);

            // An existing key only shows a message; the marker is not saved again.
            if (shortcutMarker.contains(fileName)) {
                MessageBox.Show("ショートカットは既に設定済です。");
                return;
            }

            shortcutMarker.MarkMap.Add(fileName, shortcutDir);
            shortcutMarker.Save(parent.FullName);

            MessageBox.Show("親ディレクトリにショートカットを設定しました。");
        }

        /// <summary>
        /// Starts a process whose FileName is path, with no arguments. Whether the associated
        /// program is used depends on StartInfo.UseShellExecute, which is left at its default.
        /// </summary>
        internal void ExecuteByDefault(string path) {
            // システムに登録されているプログラムで開く
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = path;
            p.StartInfo.Arguments = null;
            p.Start();
        }

        /// <summary>
        /// Builds a one-line summary of the three filters, showing ALL, BOOKMARKED and
        /// NOT_BOOKMARKED as 〇, ● and × after the labels FavD, FavF and Hid. Example: directories
        /// limited to bookmarked ones with the others at ALL gives "FavD:● FavF:〇 Hid:〇".
        /// </summary>
        public void UpdateFilterModeLabel(Label label) {

            string s = "";

            s += "FavD:";
            switch (context.DirFilter) {
                case Emi2Context.FileListFilterType.ALL:
                    s += "〇";
                    break;
                case Emi2Context.FileListFilterType.BOOKMARKED:
                    s += "●";
                    break;
                case Emi2Context.FileListFilterType.NOT_BOOKMARKED:
                    s += "×";
                    break;
            }

            s += " FavF:";
            switch (context.FileFilter) {
                case Emi2Context.FileListFilterType.ALL:
                    s += "〇";
                    break;
                case Emi2Context.FileListFilterType.BOOKMARKED:
                    s += "●";
                    break;
                case Emi2Context.FileListFilterType.NOT_BOOKMARKED:
                    s += "×";
                    break;
            }

            s += " Hid:";
            switch (context.HiddenFilter) {
                case Emi2Context.FileListFilterType.ALL:
                    s += "〇";
                    break;
                case Emi2Context.FileListFilterType.BOOKMARKED:
                    s += "●";
                    break;
                case Emi2Context.FileListFilterType.NOT_BOOKMARKED:
                    s += "×";
                    break;
            }

            label.Text = s;
        }
    }
}
