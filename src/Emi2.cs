/*
 * Defines the main window, with a file and directory list on the left and a picture box on the
 * right. Form-level key handlers turn keystrokes into calls on Emi2Service, which fills the list
 * and shows pictures. KeyPreview is on, so Emi2_KeyDown runs first for navigation keys.
 * Emi2_KeyPress then handles character commands, and both refresh the title and the filter-mode
 * label afterwards. State shared with other code, such as the current path, zoom scale, file list
 * and return-path stack, lives in the Emi2Context singleton. The filter text box is committed by
 * Enter, which ProcessDialogKey intercepts to reload the list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Emi2
{
    public class Emi2 : Form
    {
        /// <summary>
        /// Created in Emi2_Load, and every event handler below calls it, so the handlers assume
        /// Load has already run.
        /// </summary>
        private Emi2Service service;
        /// <summary>
        /// The process-wide instance from GetInstance, so values set here, such as AppPath and
        /// Scale, are seen by any other caller of GetInstance.
        /// </summary>
        private Emi2Context context = Emi2Context.GetInstance();

        private IContainer components = null;
        private PictureBox mainPictureBox;
        private SplitContainer mainSplitContainer;
        private ListBox fileListBox;
        private TextBox textFilterBox;
        private Label filterModeLabel;

        public Emi2()
        {
            InitializeComponent();
        }

        //----------- イベントハンドラ ---------
        private void Emi2_Load(object sender, EventArgs e)
        {
            // The working directory at start-up becomes the first directory listed.
            string currentdir = Directory.GetCurrentDirectory();
            // AppPath is the folder of the entry assembly, so it does not depend on the working
            // directory it was launched from.
            FileInfo app = new FileInfo(Assembly.GetEntryAssembly().Location);
            context.AppPath = app.Directory.FullName;

            this.service = new Emi2Service();
            this.service.OnChangeDirectory(currentdir, fileListBox, null, textFilterBox.Text);
            // Selecting the first item raises SelectedIndexChanged, so its picture or directory is
            // shown at once. An empty directory leaves nothing selected.
            if (fileListBox.Items.Count > 0)
            {
                fileListBox.SelectedIndex = 0;
            }

            this.UpdateTitle();
            service.UpdateFilterModeLabel(filterModeLabel);
        }

        private void CollapsePanel1()
        {
            mainSplitContainer.Panel1Collapsed = !mainSplitContainer.Panel1Collapsed; 
        }

        private void fileListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, for example after the list has been
            // emptied.
            if (fileListBox.SelectedIndex < 0)
            {
                return;
            }

            var idx = fileListBox.SelectedIndex;
            var obj = fileListBox.Items[idx];

            // Items that are not FileListElement are ignored, so only real entries trigger a
            // display.
            if (!(obj is FileListElement))
            {
                return;
            }

            var el = (FileListElement)obj;

            if (el.IsDir)
            {
                service.OnSelectedDirectory(el, mainPictureBox);
            }
            else
            {
                service.DisplayPicture(mainPictureBox, el.FullPath);
            }
        }

        /// <summary>
        /// Receives the character form of a key after Emi2_KeyDown has run. Commands are matched on
        /// the lower-cased character, so 'B' and 'b' act the same.
        /// </summary>
        private void Emi2_KeyPress(object sender, KeyPressEventArgs e)
        {
            // フィルタ入力中は，Ctrl-Fを握りつぶし，他のキーは通す
            if (textFilterBox.Focused)
            {
                // Only Ctrl-F is swallowed here. Every other key returns unhandled so the text box
                // receives it, and the title and label refresh at the end are skipped.
                if ((ModifierKeys & Keys.Control) == Keys.Control)
                {
                    var c = e.KeyChar;
                    if (c.ToString().ToLower().Equals("\x06")) // Ctrl-F
                    {
                        e.Handled = true;
                    }
                }
                return;
            }

            var chr = e.KeyChar;
            switch (chr.ToString().ToLower())
            {
                    // Keys 2 and b pass false, and keys 1 and m pass true. In both cases the list
                    // is repainted so the owner-drawn colours change, and the bookmarks are saved
                    // at once.
                    case "2":
                    case "b":
                        this.service.ToggleBookmark(fileListBox, false);
                        this.fileListBox.Refresh();
                        this.service.SaveBookmark();
                        e.Handled = true;
                        break;
                   case "1":
                    case "m":
                        this.service.ToggleBookmark(fileListBox, true);
                        this.fileListBox.Refresh();
                        this.service.SaveBookmark();
                        e.Handled = true;
                        break;
                    case "h":
                        // Shift+H still arrives as "h" after lower-casing, so the Shift state is
                        // read here to choose the variant.
                        var only = (ModifierKeys & Keys.Shift) == Keys.Shift;
                        this.service.ToggleHiddenFileMode(fileListBox, only, textFilterBox.Text);
                        e.Handled = true;
                        break;
                    case "c":
                        mainSplitContainer.Panel1Collapsed = !mainSplitContainer.Panel1Collapsed;
                        e.Handled = true;
                        break;
                    case "d":
                        service.SelectCurrentDirectory(fileListBox, textFilterBox.Text);
                        e.Handled = true;
                        break;
                    case "5":
                    case "x": // auto directory move
                        this.service.ToggleAutoDir(fileListBox);
                        e.Handled = true;
                        break;
                    case "+":
                        // Zoom moves in steps of 0.1 and is clamped to the range 0.1 to 10. For
                        // example, 9.95 + 0.1 = 10.05 is cut back to 10.0, and 0.15 - 0.1 = 0.05
                        // is raised to 0.1.
                        context.Scale += 0.1;
                        if (context.Scale > 10.0)
                        {
                            context.Scale = 10.0;
                        }
                        this.service.RedrawPicture(fileListBox, this.mainPictureBox);
                        e.Handled = true;
                        break;
                    case "-":
                        context.Scale -= 0.1;
                        if (context.Scale < 0.1)
                        {
                            context.Scale = 0.1;
                        }
                        this.service.RedrawPicture(fileListBox, this.mainPictureBox);
                        e.Handled = true;
                        break;
                    // Resets the zoom to 1 and redraws the current picture at that scale.
                    case "0":
                        context.Scale = 1;
                        this.service.RedrawPicture(fileListBox, this.mainPictureBox);
                        e.Handled = true;
                        break;
                    case "j":
                        // The dialog starts from the current element. Only OK with a chosen path
                        // changes the directory, and the dialog is disposed either way.
                        var dlg = new JumpListDialog();
                        dlg.SetCurrent(this.service.GetCurrentElem(this.fileListBox));
                        DialogResult ret = dlg.ShowDialog();
                        if (DialogResult.OK.Equals(ret) && dlg.selectedPath != null)
                        {
                            // The return-path stack is emptied before switching, so entries from
                            // the old location do not carry over to the jump target.
                            context.ReturnPathStack.Clear();
                            context.CurrentPath = dlg.selectedPath;
                            service.OnChangeDirectory(context.CurrentPath, fileListBox, null, textFilterBox.Text);
                            if (fileListBox.Items.Count > 0)
                            {
                                fileListBox.SelectedIndex = 0;
                            }
                        }
                        dlg.Dispose();
                    e.Handled = true;
                        break;
                    case "r":
                        this.service.RenameItem(this.fileListBox, this.mainPictureBox, textFilterBox.Text);
                        e.Handled = true;
                        break;
                    case "k":
                        this.service.DeleteItem(this.fileListBox, this.mainPictureBox, textFilterBox.Text);
                        e.Handled = true;
                        break;
                    case "\x0b": // Ctrl-K
                        this.service.DeleteHiddenMarks(this.fileListBox, this.mainPictureBox, textFilterBox.Text);
                        e.Handled = true;
                        break;
                    case "\x17": // Ctrl-W
                        // The Ctrl-W character is acted on only while Control is actually held;
                        // otherwise the key is left unhandled.
                        if ((ModifierKeys & Keys.Control) != Keys.Control)
                        {
                            break;
                        }

                        var directory = context.CurrentPath;
                        // The directory is wrapped in quotes so that a path containing spaces
                        // reaches explorer.exe as one argument.
                        var psi = new System.Diagnostics.ProcessStartInfo()
                        {
                            FileName = "explorer.exe",
                            Arguments = "\"" + directory + "\""
                        };
                        System.Diagnostics.Process.Start(psi);
                        e.Handled = true;
                        break;
                    case "?":
                        var dlg2 = new HelpDialog();
                        dlg2.StartPosition = FormStartPosition.CenterParent;
                        dlg2.ShowDialog();
                        dlg2.Dispose();
                        e.Handled = true;
                        break;

                    // sink
                    case "\n":
                        e.Handled = true;
                        break;
                    // Any other character is marked handled, so the list box never receives typed
                    // text.
                    default:
                        e.Handled = true;
                        break;
            }
            this.UpdateTitle();
            this.service.UpdateFilterModeLabel(filterModeLabel);
        }
   
        /// <summary>
        /// Enter is delivered here before KeyDown, so catching it while the filter box has focus
        /// lets it commit the filter. The text is trimmed, the list is reloaded with it, and focus
        /// goes back to the list so the next keys act as commands. Returning true consumes the key.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (textFilterBox.Focused && ((keyData & Keys.KeyCode) == Keys.Return))
            {
                // IME is turned off again after the filter box entry, which switched it on.
                this.ImeMode = ImeMode.Disable;
                textFilterBox.Text = textFilterBox.Text.Trim();
                service.Reload(fileListBox, textFilterBox.Text);
                fileListBox.Focus();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void Emi2_KeyDown(object sender, KeyEventArgs e)
        {
            // memo: KeyPressよりも前に処理される
            if (textFilterBox.Focused)
            {
                return;
            }

            switch (e.KeyCode)
            {
                case Keys.Up:
                    // Modifiers are compared with ==, so only Control alone or Shift alone count.
                    // For example, Ctrl+Shift+Up passes false for both.
                    this.service.OnKeyUp(this.fileListBox, this.mainPictureBox, e.Modifiers == Keys.Control, e.Modifiers == Keys.Shift);
                    e.Handled = true;
                    break;
                case Keys.Down:
                    this.service.OnKeyDown(this.fileListBox, this.mainPictureBox, e.Modifiers == Keys.Control, e.Modifiers == Keys.Shift);
                    e.Handled = true;
                    break;
                case Keys.Left:
                    if (e.Modifiers == Keys.Control)
                    {
                        this.service.MakeShortCut(this.fileListBox);
                    }
                    else
                    {
                        this.service.OnKeyLeft(this.fileListBox, this.mainPictureBox, textFilterBox, e.Modifiers == Keys.Shift);
                    }
                    e.Handled = true;
                    break;
                case Keys.Right:
                    // Uses the list box index to read context.FileList, which relies on FileList
                    // being in the same order as the list items. The extension test is
                    // case-insensitive through ToUpper, so "a.pdf" and "A.PDF" both match.
                    var isPdf = false;
                    var selectedIdx = fileListBox.SelectedIndex;
                    if(selectedIdx >= 0){
                        var el = context.FileList[selectedIdx];
                        var path = el.FullPath;
                        isPdf = selectedIdx >= 0 && !el.IsDir && path != null && path.ToUpper().EndsWith(".PDF");
                    }
                    // A PDF is opened by the system default handler. This takes priority over
                    // Ctrl, so Ctrl+Right on a PDF does not toggle auto-dir.
                    if (isPdf)
                    {
                        service.ExecuteByDefault(context.FileList[selectedIdx].FullPath);
                    }
                    else if (e.Modifiers == Keys.Control)
                    {
                        this.service.ToggleAutoDir(this.fileListBox);
                    }
                    else
                    {
                        this.service.OnKeyRight(this.fileListBox, this.mainPictureBox, textFilterBox, e.Modifiers == Keys.Shift);
                    }
                    e.Handled = true;
                    break;
                case Keys.Space:
                    this.service.OnKeySpace(this.fileListBox, this.mainPictureBox, mainSplitContainer);
                    e.Handled = true;
                    break;

                case Keys.Delete:
                    this.service.DeleteItem(this.fileListBox, this.mainPictureBox, textFilterBox.Text);
                    e.Handled = true;
                    break;
                case Keys.F5:
                    this.service.Reload(this.fileListBox, textFilterBox.Text);
                    e.Handled = true;
                    break;
                case Keys.F:
                    // Ctrl+F moves focus into the filter box and selects its text, so typing
                    // replaces the old filter. A plain F is marked handled and does nothing.
                    if (e.Modifiers == Keys.Control)
                    {
                        textFilterBox.Focus();
                        textFilterBox.SelectAll();
                    }
                    e.Handled = true;
                    break;
                case Keys.Return:
                    // Ctrl+Enter switches the file filter and plain Enter switches the directory
                    // filter. Holding Shift passes false instead of true in either case.
                    if ((e.Modifiers & Keys.Control) == Keys.Control)
                    {
                        this.service.ToggleBookmarkedFileMode(fileListBox, !((e.Modifiers & Keys.Shift) == Keys.Shift), textFilterBox.Text);
                        e.Handled = true;
                    }
                    else
                    {
                        this.service.ToggleBookmarkedDirMode(fileListBox, !((e.Modifiers & Keys.Shift) == Keys.Shift), textFilterBox.Text);
                        e.Handled = true;
                    }
                    break;
                default:
                    // Letter and digit keys are commands for Emi2_KeyPress. Marking them handled
                    // keeps Mono's ListBox from first jumping to the item whose name starts with
                    // that character.
                    e.Handled = char.IsLetterOrDigit((char)e.KeyCode);
                    break;
            }
            // Runs after every key that reaches the switch, so the title and the filter label
            // always reflect the latest state.
            this.UpdateTitle();
            this.service.UpdateFilterModeLabel(filterModeLabel);
        }

        /// <summary>
        /// Shows the current path in brackets. For example, "C:\pics" gives "- EMI2 - [C:\pics]",
        /// and a null path gives "- EMI2 - []".
        /// </summary>
        private void UpdateTitle()
        {
            var dir = context.CurrentPath;
            if (dir == null)
            {
                dir = "";
            }

            this.Text = "- EMI2 - [" + dir + "]";
        }

        private void mainPictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            service.OnMouseMove(mainPictureBox, e);
        }

        private void fileListBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Arrows with Shift or Ctrl must reach Emi2_KeyDown, not move the focus.
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    // Marking the key as an input key makes it raise KeyDown instead of being used
                    // for focus movement.
                    e.IsInputKey = true;
                    break;
            }
        }

        /// <summary>
        /// The list box is OwnerDrawFixed, so every visible item is painted through the service.
        /// </summary>
        private void fileListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            service.OnDrawListBoxItem(sender, e);
        }

        private void textFilterBox_Enter(object sender, EventArgs e)
        {
            // IME is enabled so that text can be typed into the filter. ProcessDialogKey disables
            // it again when Enter commits the filter.
            this.ImeMode = ImeMode.On;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. KeyPreview = true is what lets the form's KeyDown and KeyPress
        /// handlers see keys before the focused control does. Panel1, which holds the list, filter
        /// box and label, is the fixed panel and starts 150 pixels wide.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Emi2));
            this.mainPictureBox = new PictureBox();
            this.mainSplitContainer = new SplitContainer();
            this.textFilterBox = new TextBox();
            this.fileListBox = new ListBox();
            this.filterModeLabel = new Label();
            ((ISupportInitialize)(this.mainPictureBox)).BeginInit();
            ((ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPictureBox
            // 
            this.mainPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.mainPictureBox.BackColor = Color.Black;
            this.mainPictureBox.Location = new Point(0, 0);
            this.mainPictureBox.Name = "mainPictureBox";
            this.mainPictureBox.Size = new Size(850, 623);
            this.mainPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.mainPictureBox.TabIndex = 0;
            this.mainPictureBox.TabStop = false;
            this.mainPictureBox.WaitOnLoad = true;
            this.mainPictureBox.MouseMove += new MouseEventHandler(this.mainPictureBox_MouseMove);
            // 
            // mainSplitContainer
            // 
            this.mainSplitContainer.Dock = DockStyle.Fill;
            this.mainSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.mainSplitContainer.Location = new Point(0, 0);
            this.mainSplitContainer.Name = "mainSplitContainer";
            this.mainSplitContainer.Panel1.BackColor = SystemColors.ActiveCaption;
            this.mainSplitContainer.Panel1.Controls.Add(this.filterModeLabel);
            this.mainSplitContainer.Panel1.Controls.Add(this.textFilterBox);
            this.mainSplitContainer.Panel1.Controls.Add(this.fileListBox);
            this.mainSplitContainer.Panel2.BackColor = Color.Black;
            this.mainSplitContainer.Panel2.Controls.Add(this.mainPictureBox);
            this.mainSplitContainer.Size = new Size(1004, 623);
            this.mainSplitContainer.SplitterDistance = 150;
            this.mainSplitContainer.TabIndex = 1;
            this.mainSplitContainer.TabStop = false;
            // 
            // textFilterBox
            // 
            this.textFilterBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textFilterBox.Location = new Point(1, 3);
            this.textFilterBox.Name = "textFilterBox";
            this.textFilterBox.Size = new Size(148, 19);
            this.textFilterBox.TabIndex = 1;
            this.textFilterBox.TabStop = false;
            this.textFilterBox.Enter += new EventHandler(this.textFilterBox_Enter);
            // 
            // fileListBox
            // 
            this.fileListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.fileListBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.fileListBox.FormattingEnabled = true;
            this.fileListBox.ImeMode = ImeMode.Disable;
            this.fileListBox.ItemHeight = 12;
            this.fileListBox.Location = new Point(0, 23);
            this.fileListBox.Name = "fileListBox";
            this.fileListBox.Size = new Size(149, 580);
            this.fileListBox.TabIndex = 0;
            this.fileListBox.DrawItem += new DrawItemEventHandler(this.fileListBox_DrawItem);
            this.fileListBox.SelectedIndexChanged += new EventHandler(this.fileListBox_SelectedIndexChanged);
            this.fileListBox.PreviewKeyDown += new PreviewKeyDownEventHandler(this.fileListBox_PreviewKeyDown);
            // 
            // filterModeLabel
            // 
            this.filterModeLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.filterModeLabel.Location = new Point(3, 607);
            this.filterModeLabel.Name = "filterModeLabel";
            this.filterModeLabel.Size = new Size(144, 16);
            this.filterModeLabel.TabIndex = 2;
            this.filterModeLabel.Text = "D: 〇 B:〇 H:〇";
            // 
            // Emi2
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1004, 623);
            this.Controls.Add(this.mainSplitContainer);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "Emi2";
            this.Text = "Emi2";
            this.Load += new EventHandler(this.Emi2_Load);
            this.KeyDown += new KeyEventHandler(this.Emi2_KeyDown);
            this.KeyPress += new KeyPressEventHandler(this.Emi2_KeyPress);
            ((ISupportInitialize)(this.mainPictureBox)).EndInit();
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel1.PerformLayout();
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
