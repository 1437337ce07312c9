/*
 * Keeps a named set of marked entries keyed by bare file name, and persists it as
 * "<MarkerName>.dat" inside a given directory, one UTF-8 name per line. Save rewrites that file
 * from the map, and deletes it when the map is empty, so an empty marker leaves no file behind.
 * Read clears the map and rebuilds it from the file. Names are matched against a supplied file
 * list, or, when the list is null, against what exists on disk. A null basePath makes Save, Read
 * and Delete return without doing anything, and MarkerName must be set before Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Emi2
{
    class FileMarker
    {
        public string MarkerName { set; get; }
        /// <summary>
        /// Keys are FileName values, the same strings Save writes and Read matches line by line.
        /// </summary>
        public Dictionary<string, FileListElement> MarkMap { set; get; }

        public FileMarker()
        {
            MarkMap = new Dictionary<string, FileListElement>();
            MarkerName = null;
        }

        public FileMarker(string markerName)
        {
            MarkMap = new Dictionary<string, FileListElement>();
            MarkerName = markerName;
        }

        // マークされていればtrue，なければfalse
        public bool contains(string key)
        {
            return this.MarkMap.ContainsKey(key);
        }

        //Memo: マーク情報はファイルに書き出される
        public void Save(string basePath)
        {
            // This check comes before the basePath check, so a missing MarkerName throws even when
            // basePath is null.
            if (MarkerName == null)
            {
                throw new Exception("MarkerNameが設定されていません");
            }

            if (basePath == null) {
                return;
            }

            var path = basePath + Path.DirectorySeparatorChar + MarkerName + ".dat";
            var fi = new FileInfo(path);


            // The old file is removed first; a failure to delete it is rethrown with its full
            // path.
            if (fi.Exists)
            {
                try { 
                    fi.Delete();
                }
                catch (Exception exp)
                {
                    throw new Exception("ファイルを削除できませんでした : " + fi.FullName, exp);
                }
            }

            Encoding enc = Encoding.GetEncoding("UTF-8");
            StreamWriter sw = null;
            try
            { 
                 sw = new StreamWriter(fi.FullName, false, enc);
   
                // Only names are written, not full paths, so the file is relative to basePath.
                // Line order follows the dictionary's enumeration order.
                foreach (var v in MarkMap.Values)
                {
                    sw.WriteLine(v.FileName);
                }
                sw.Close();
            }
            catch (Exception exp)
            {
                if (sw != null)
                { 
                    sw.Close();
                }
                throw new Exception("ファイルに書き込みできませんでした：" + fi.FullName + " : " + exp.Message, exp);
            }

            // The empty file just written is removed again through Delete.
            if (MarkMap.Count == 0)
            {
                Delete(basePath);
            }

        }

        public void Read(string basePath, List<FileListElement> fileList)
        {
            if (basePath == null)
                return;

            var path = basePath + Path.DirectorySeparatorChar + MarkerName + ".dat";
            var fi = new FileInfo(path);

            // The map is cleared before the existence check, so a missing file leaves the marker
            // empty.
            MarkMap.Clear();

            if (!fi.Exists)
            {
                return;
            }

            var tmpMap = new Dictionary<string, FileListElement>();

            if (fileList != null)
            {
                foreach (var file in fileList)
                {
                    // Dictionary.Add throws on a repeated FileName in fileList. This happens
                    // outside the try block, so that exception is not wrapped.
                    tmpMap.Add(file.FileName, file);

                }
            }

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(path, Encoding.GetEncoding("UTF-8"));

                while (sr.Peek() != -1)
                {
                    string aLine = sr.ReadLine();
                    if (aLine == null) {
                        continue;
                    }

                    // With a file list, names not found in it are dropped. Only a null list leads
                    // to checking the disk; for example, "a.jpg" is kept if basePath\a.jpg exists
                    // as a file or directory.
                    if (tmpMap.ContainsKey(aLine))
                    {
                        // A name that appears twice in the file makes Add throw, and the catch
                        // below rethrows it wrapped with the file path.
                        MarkMap.Add(aLine, tmpMap[aLine]);
                    }
                    else if (fileList == null)
                    {
                        var fullpath = basePath + Path.DirectorySeparatorChar + aLine;
                        if (File.Exists(fullpath) || Directory.Exists(fullpath))
                        {
                            // Whether the entry is a directory comes from its file attributes, not
                            // from which Exists check matched.
                            var el = new FileListElement(
                                (File.GetAttributes(fullpath) & FileAttributes.Directory) == FileAttributes.Directory,
                                aLine, 
                                fullpath
                            );
                            MarkMap.Add(aLine, el);
                        }
                    }
                }
                sr.Close();

            }
            catch (Exception exp)
            {
                if (sr != null)
                {
                    sr.Close();
                }
                throw new Exception("ブックマークファイルの読み込みに失敗しました：" + path, exp);
            }

        }


        /// <summary>
        /// Returns before clearing the map when the file is absent, so in that case the in-memory
        /// marks remain.
        /// </summary>
        public void Delete(string basePath)
        {
            if (basePath == null) {
                return;
            }

            var current = basePath + Path.DirectorySeparatorChar + MarkerName + ".dat";
            var fi = new FileInfo(current);

            if (!fi.Exists)
            {
                return;
            }

            MarkMap.Clear();

            try 
            { 
                fi.Delete();
            }
            catch (Exception exp)
            {
                throw new Exception("ブックマークファイルの削除に失敗しました：" + current, exp);
            }

        }

        /// <summary>
        /// Returns a new list of the non-directory entries, in MarkMap enumeration order.
        /// </summary>
        public List<FileListElement> GetFileElementList()
        {
            var values = MarkMap.Values.ToList();
            var ret = new List<FileListElement>();

            foreach (var v in values)
            {
                if (!v.IsDir)
                {
                    ret.Add(v);
                }
            }

            return ret;
        }

        /// <summary>
        /// Counterpart of GetFileElementList, keeping only directory entries.
        /// </summary>
        public List<FileListElement> GetDirElementList()
        {
            var values = MarkMap.Values.ToList();
            var ret = new List<FileListElement>();

            foreach (var v in values)
            {
                if (v.IsDir)
                {
                    ret.Add(v);
                }
            }

            return ret;
        }

    }
}
