namespace Emi2 {
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// ジャンプダイアログ
	/// The registered folders are kept in emi2.dat in the program's folder, one path a line in
	/// UTF-8. The file is read when the dialog opens and written after each add or delete.
	/// </summary>
	public partial class JumpListDialog : Form {

		/// <summary>
		/// The folder chosen with OK; null when no entry was chosen.
		/// </summary>
		public string selectedPath = null;

		// The folder that the add button registers; null when nothing was selected.
		private string currentPath = null;

		private string datPath = Path.Combine(Emi2Context.GetInstance().AppPath, Emi2Context.JUMPDIR_DATFILE);

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public JumpListDialog( )
		{
			this.InitializeComponent();
			if (File.Exists(this.datPath))
			{
				this.jumpListBox.Items.AddRange(File.ReadAllLines(this.datPath, Encoding.UTF8));
			}
		}

		/// <summary>
		/// A selected folder registers itself and a selected file its folder, as
		/// SelectCurrentDirectory decides.
		/// </summary>
		internal void SetCurrent(FileListElement elem)
		{
			if (elem == null || elem.FullPath == null)
			{
				return;
			}
			this.currentPath = elem.IsDir ? elem.FullPath : new FileInfo(elem.FullPath).Directory.FullName;
		}

		void addButton_Click(object sender, EventArgs e)
		{
			if (this.currentPath == null || this.jumpListBox.Items.Contains(this.currentPath))
			{
				return;
			}
			this.jumpListBox.Items.Add(this.currentPath);
			this.Save();
		}

		void deleteButton_Click(object sender, EventArgs e)
		{
			if (this.jumpListBox.SelectedIndex < 0)
			{
				return;
			}
			this.jumpListBox.Items.RemoveAt(this.jumpListBox.SelectedIndex);
			this.Save();
		}

		void Save()
		{
			File.WriteAllLines(this.datPath, this.jumpListBox.Items.Cast<string>(), Encoding.UTF8);
		}

		void okButton_Click(object sender, EventArgs e)
		{
			// The button's DialogResult closes the dialog with OK after this runs.
			this.selectedPath = (string)this.jumpListBox.SelectedItem;
		}

		void jumpListBox_DoubleClick(object sender, EventArgs e)
		{
			this.okButton.PerformClick();
		}
	}
}
