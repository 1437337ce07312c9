/*
 * Holds UI state shared through one lazily created instance: the current path, the listed
 * elements, the filter modes, the zoom scale, the last mouse point, the application folder and the
 * return-path stack. It also supplies fixed file names and a helper that formats directory names
 * for display.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Emi2
{
    class Emi2Context
    {
        private static Emi2Context instance = null;
        public static string NOIMAGE_PATH_KEYWORD = "NoImage";
        public static string JUMPDIR_DATFILE = "emi2.dat";
        public static string IMAGELOADING_PATH = System.IO.Path.Combine("images", "imageloading.png");

        public enum FileListFilterType
        {
            ALL = 0,
            BOOKMARKED = 1,
            NOT_BOOKMARKED = 2
        };

        public string CurrentPath { set; get; }
        public Stack<ReturnPathDto> ReturnPathStack { set; get; }
        public List<FileListElement> FileList { set; get; }
        public FileListFilterType DirFilter { set; get; }
        public FileListFilterType FileFilter { set; get; }
        public FileListFilterType HiddenFilter { set; get; }
        public double Scale { set; get; }
        public Point prevPoint { set; get; }
        public string AppPath {set; get;}

        public Emi2Context()
        {
            this.FileList = new List<FileListElement>();
            this.Scale = 1.0;
            // FileFilter and HiddenFilter are left at the enum default 0, which is ALL.
            this.DirFilter = FileListFilterType.ALL;
            this.ReturnPathStack = new Stack<ReturnPathDto>();
            
        }

        /// <summary>
        /// Created on the first call; every later call returns that same object.
        /// </summary>
        public static Emi2Context GetInstance()
        {
            if (instance == null)
            {
                instance = new Emi2Context();
            }
            return instance;
        }

        /// <summary>
        /// For example, "photos" becomes "[photos]".
        /// </summary>
        public static string MakeDirDisplayName(string path)
        {
            return "[" + path + "]";
        }
    }
}
