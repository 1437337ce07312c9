namespace Emi2 {
	using System.Windows.Forms;

	/// <summary>
	/// ファイル名入力ダイアログ
	/// </summary>
	public partial class FilenameDialog : Form {

		/// <summary>
		/// The name to edit goes in here; after OK it holds the edited text.
		/// </summary>
		public string filename
		{
			get { return this.filenameText.Text; }
			set { this.filenameText.Text = value; }
		}

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public FilenameDialog( )
		{
			this.InitializeComponent();
		}
	}
}
