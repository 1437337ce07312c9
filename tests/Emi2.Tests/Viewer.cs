/*
 * Builds a throwaway folder of generated files and wires a ListBox, TextBox, SplitContainer and
 * PictureBox to a new Emi2Service, so tests drive the service without the main form. Every Viewer
 * shares one Emi2Context singleton, which the constructor resets. For the same reason, the
 * assembly attribute turns off parallel tests. Answer and Until handle modal prompts and
 * asynchronous refreshes by running timers and the message loop on the test thread. Dispose
 * deletes the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Emi2.Tests
{
    /// <summary>
    /// A temporary folder of pictures shown through Emi2Service with the controls joined as
    /// Emi2.InitializeComponent and fileListBox_SelectedIndexChanged join them.
    /// </summary>
    class Viewer : IDisposable
    {
        /// <summary>
        /// The same singleton serves every Viewer, so state left by one test carries into the next
        /// unless it is reset.
        /// </summary>
        internal readonly Emi2Context Context = Emi2Context.GetInstance();
        internal readonly Emi2Service Service;
        public readonly ListBox List = new ListBox();
        public readonly TextBox Filter = new TextBox();
        /// <summary>
        /// Panel2 hosts the picture, and its client size is what the zoom tests measure against.
        /// </summary>
        public readonly SplitContainer Split = new SplitContainer { Size = new Size(550, 300), SplitterDistance = 150 };
        public readonly PictureBox Picture = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom };
        /// <summary>
        /// A unique folder name for each Viewer, so the folders of different tests never clash.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "emi2-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A name ending in "/" is a folder, a picture is width x 30 pixels, anything else a text.
        /// </summary>
        public Viewer(params string[] names)
        {
            // Lets continuations of the service's async work return to this thread, where Until
            // pumps messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Context.AppPath = AppDomain.CurrentDomain.BaseDirectory;
            Context.Scale = 1.0;
            // Every filter goes back to ALL, scale to 1 and the return stack is emptied, so
            // earlier tests do not leak into this one.
            Context.DirFilter = Context.FileFilter = Context.HiddenFilter = Emi2Context.FileListFilterType.ALL;
            Context.ReturnPathStack.Clear();
            Split.Panel2.Controls.Add(Picture);
            Directory.CreateDirectory(Root);
            foreach (var name in names)
            {
                Make(name);
            }
            Service = new Emi2Service();
            // Mirrors the form's selection handler: a folder gets a preview through
            // OnSelectedDirectory, and a file is shown by its path. A null selection does nothing.
            List.SelectedIndexChanged += (s, e) =>
            {
                var el = List.SelectedItem as FileListElement;
                if (el != null && el.IsDir) Service.OnSelectedDirectory(el, Picture);
                else if (el != null) Service.DisplayPicture(Picture, el.FullPath);
            };
        }

        /// <summary>
        /// Maps a test name written with forward slashes to a path under Root; for example, s/x.png
        /// becomes Root\s\x.png on Windows.
        /// </summary>
        public string At(string name) => Path.Combine(Root, name.Replace('/', Path.DirectorySeparatorChar));

        public void Make(string name, int width = 40, int height = 30)
        {
            var path = At(name);
            // A trailing slash creates the folder itself; otherwise the file's parent folder is
            // created, which is Root for a top-level name.
            Directory.CreateDirectory(name.EndsWith("/") ? path : Path.GetDirectoryName(path));
            if (name.EndsWith("/"))
                return;
            // These extensions get a real bitmap, always saved in PNG format whatever the
            // extension. Any other name, including .pdf, gets its own name written as text.
            if (new[] { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".jfif" }.Contains(Path.GetExtension(name).ToLower()))
                using (var bmp = new Bitmap(width, height))
                    bmp.Save(path, ImageFormat.Png);
            else
                File.WriteAllText(path, name);
        }

        /// <summary>Writes a marker file, as FileMarker.Save writes it.</summary>
        public void Mark(string folder, string marker, params string[] names) =>
            File.WriteAllLines(Path.Combine(At(folder), marker + ".dat"), names);

        /// <summary>
        /// Returns an empty array when the marker file is absent, so a test can assert that a
        /// marker was removed.
        /// </summary>
        public string[] Lines(string folder, string marker)
        {
            var path = Path.Combine(At(folder), marker + ".dat");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>
        /// An empty folder means Root; select names the row to select, when given.
        /// </summary>
        public void Open(string folder = "", string select = null) =>
            Service.OnChangeDirectory(At(folder), List, select, "");

        public string[] Names => List.Items.Cast<object>().Select(x => x.ToString()).ToArray();

        public string Selected => List.SelectedItem?.ToString();

        /// <summary>
        /// An unknown name gives index -1, which clears the selection.
        /// </summary>
        public void Select(string name) => List.SelectedIndex = Array.IndexOf(Names, name);

        /// <summary>Answers the next modal form (a MessageBox or a dialog) once it is open.</summary>
        public static void Answer(Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread, so it still fires inside the modal
            // loop that the next call opens. It polls every 50 ms until a modal form appears.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The last open modal form is taken as the newest prompt.
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (form == null)
                    return;
                // Stopped before acting, so each call answers only one form.
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        public static void Answer(DialogResult result) => Answer(f => f.DialogResult = result);

        /// <summary>Runs the message loop, where the async jobs go on, until done or 10 s.</summary>
        public static void Until(Func<bool> done)
        {
            // Gives up after 10 seconds without failing, leaving the next assertion to report the
            // problem.
            var end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            Split.Dispose();
            // A recursive delete removes everything the test created, marker files included.
            Directory.Delete(Root, true);
        }
    }
}
