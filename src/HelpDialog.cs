/*
 * Shows a fixed Japanese help text describing the viewer's keyboard operations in a read-only
 * window. The designer part creates a multiline, read-only, vertically scrolling text box and
 * wires HelpDialog_Load and closeButton_Click. The constructor must run InitializeComponent first
 * because the Load handler writes into that text box. The text is rebuilt on each Load, and the OK
 * button only closes the form.
 */
namespace Emi2 {
	using System;
	using System.Windows.Forms;
	
	/// <summary>
	/// ヘルプダイアログ
	/// </summary>
	public partial class HelpDialog : Form {
		
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public HelpDialog( )
		{
			this.InitializeComponent();
		}
		
		void HelpDialog_Load(object sender, EventArgs e)
		{
			// AppendLine ends each entry with Environment.NewLine, the CR LF pair a multiline
			// TextBox needs on Windows to break lines; the empty AppendLine calls produce the
			// blank lines between topics.
			var sb = new System.Text.StringBuilder();
			sb.AppendLine("=============");
			sb.AppendLine("  EMI2 Help  ");
			sb.AppendLine("=============");
			// Sections are headed with 【】 brackets and each operation with a ■ line followed by
			// its key line, so new entries should keep that pattern to match the rest of the text.
			sb.AppendLine("【基本機能】");
			sb.AppendLine("EMI2はグラフィックビューアです。画面左側にファイル・フォルダ一覧があり、一覧で選択した画像ファイルを表示します。");
			sb.AppendLine("殆どすべての操作をキーボードから行います。");
			sb.AppendLine("");
			sb.AppendLine("【カーソル移動】");
			sb.AppendLine("（基本操作）");
			sb.AppendLine("■ファイル・フォルダ選択");
			sb.AppendLine("キー操作：[↑][↓]");
			sb.AppendLine("画面左部にあるリストのカーソルを上下に移動させます。");
			sb.AppendLine("選択中の項目が画像ファイルなら、その画像が表示されます。");
			sb.AppendLine("選択中の項目がフォルダなら、そのフォルダ内にある画像1枚が選択表示されます。");
			// The text tells users that a folder preview shows its first file in list order unless
			// a file carries the skip mark, which the file case of the skip setting further down
			// describes.
			sb.AppendLine("フォルダ内のファイルは、ファイルの並び順のうち一番先頭のファイルが選ばれます。ただし、ファイルスキップのマークが設定されたファイルがある場合は、そのファイルが選ばれます。");
			sb.AppendLine("");
			sb.AppendLine("■フォルダ移動");
			sb.AppendLine("キー操作：[→][←]");
			sb.AppendLine("選択されている項目がフォルダの場合、[→]でそのフォルダに移動します。[←]で親フォルダに移動します。");
			// The arrow-key folder moves described here follow folder skip marks; the Shift
			// variants listed further down bypass them.
			sb.AppendLine("移動先のフォルダ内にフォルダスキップ設定がされているフォルダがあると、そのフォルダはスキップしてさらに奥のフォルダに自動的に移動します。");
			sb.AppendLine("選択中の項目がショートカットの場合は、ショートカット先に移動します。");
			sb.AppendLine("");
			sb.AppendLine("（マーク関連操作）");
			sb.AppendLine("■ブックマーク選択");
			sb.AppendLine("キー操作：[Ctrl-↑][Ctrl-↓]");
			sb.AppendLine("ブックマークされたファイル・フォルダの範囲でカーソルを移動します。");
			sb.AppendLine("");
			sb.AppendLine("■フォルダ移動（スキップ無視）");
			sb.AppendLine("キー操作：[Shift-→][Shift-←]");
			sb.AppendLine("フォルダスキップの設定を無視して、通常のフォルダ移動を行います。");
			sb.AppendLine("");
			sb.AppendLine("【画像表示】");
			sb.AppendLine("■表示サイズ変更");
			sb.AppendLine("トグル操作：[Space]");
			sb.AppendLine("表示する画像について、ウィンドウサイズに自動でフィットさせるか、任意の倍率で表示させるかを変更します。");
			sb.AppendLine("任意の倍率で表示する際、画像がウィンドウよりも大きい場合は、マウスによるドラッグもしくは[↑][↓][←][→]キーで画像の表示位置を操作できます。");
			sb.AppendLine("");
			sb.AppendLine("■画像拡大・縮小");
			sb.AppendLine("拡大：[+]　縮小：[-]　オリジナルサイズ：[0]");
			// Zoom keys are documented as having upper and lower limits and as not applying to
			// animated GIFs.
			sb.AppendLine("画像を任意の表示倍率で表示させる場合の、表示倍率を変更します。ただし、アニメーションgifの場合は拡大・縮小を行うことはできません。");
			sb.AppendLine("[+]で拡大、[-]で縮小ですが、それぞれ拡大率・縮小率の限界値があります。");
			sb.AppendLine("");
			sb.AppendLine("■PDFファイル表示");
			sb.AppendLine("キー操作：PDFファイルを選択した状態で[→]");
			sb.AppendLine("PDFファイルを選択した状態で[→]を押すと、Windowsに設定された規定のプログラムでPDFファイルを表示します。");
			sb.AppendLine("");
			sb.AppendLine("【ファイル・フォルダ一覧操作】");
			sb.AppendLine("■リロード");
			sb.AppendLine("キー操作：[F5]");
			sb.AppendLine("ファイル・フォルダ一覧を再読み込みし、表示されている情報を最新化します。");
			sb.AppendLine("");
			sb.AppendLine("■ファイル・フォルダ一覧の表示切り替え");
			sb.AppendLine("トグル操作：[C]");
			sb.AppendLine("画面左部にあるファイル・フォルダ一覧の表示・非表示を切り替えます。");
			sb.AppendLine("ファイル・フォルダ一覧が非表示になっても操作は可能です。");
			sb.AppendLine("");
			sb.AppendLine("【フォルダジャンプ移動】");
			sb.AppendLine("■カレントフォルダ選択");
			sb.AppendLine("キー操作：[D]");
			sb.AppendLine("フォルダ選択ダイアログで、参照するフォルダを指定します。");
			sb.AppendLine("");
			sb.AppendLine("■ジャンプダイアログ");
			sb.AppendLine("キー操作：[J]");
			sb.AppendLine("フォルダをあらかじめ登録しておき、登録済のフォルダに直接ジャンプします。");
			sb.AppendLine("ダイアログを開くと登録済のフォルダ一覧が表示されます。一覧のなかからフォルダを選択すると、そのフォルダに移動します。");
			sb.AppendLine("ダイアログ上の操作で、現在選択中のフォルダを追加登録したり、既存の登録情報を削除したりすることができます。");
			sb.AppendLine("");
			sb.AppendLine("【ファイル・フォルダ操作】");
			sb.AppendLine("■リネーム");
			sb.AppendLine("キー操作：[R]");
			sb.AppendLine("ファイルもしくはフォルダをリネームします。");
			sb.AppendLine("");
			sb.AppendLine("■削除");
			sb.AppendLine("キー操作：[K]");
			// Deletion is documented as permanent and bypassing the recycle bin, and as removing
			// only the shortcut when the item is a shortcut; the bulk deletion entry repeats these
			// warnings.
			sb.AppendLine("ファイルもしくはフォルダを削除します。削除する前には確認ダイアログが表示されます。");
			sb.AppendLine("ファイル・フォルダのショートカットについては、ショートカットだけが削除され、ショートカット先の実体は削除されません。");
			sb.AppendLine("削除したファイルは「ごみ箱」には入らず完全削除されますのでご注意ください。");
			sb.AppendLine("");
			sb.AppendLine("■非表示マークされた項目の一括削除");
			sb.AppendLine("キー操作：[Shift-Ctrl-K]");
			sb.AppendLine("非表示設定された項目を一括削除します。");
			sb.AppendLine("ファイル・フォルダのショートカットについては、ショートカットだけが削除され、ショートカット先の実体は削除されません。");
			sb.AppendLine("削除されたファイルは元に戻せませんのでご注意ください。");
			sb.AppendLine("");
			sb.AppendLine("【マーカー設定】");
			sb.AppendLine("■ブックマーク設定");
			// Two key pairs are listed: B and 2 toggle the bookmark, while M and 1 only turn it
			// on.
			sb.AppendLine("トグル設定：[B][2]　強制設定：[M][1]");
			sb.AppendLine("選択項目にブックマークをつけます。");
			sb.AppendLine("[B]か[2]のキーでON/OFFを順番に切り替えます。[M][1]は常にマークをONにします。");
			sb.AppendLine("マークされた項目は、背景が黄色で表示されます。");
			sb.AppendLine("マークした項目は、ブックマークフィルタで表示のON/OFFを切り替えることができます。");
			sb.AppendLine("");
			sb.AppendLine("■非表示設定");
			sb.AppendLine("キー操作：[Shift-↑][Shift-↓]");
			sb.AppendLine("現在選択中の項目について、非表示設定のON/OFFを切り替えます。");
			sb.AppendLine("非表示に設定された項目は、背景が灰色で表示されます。");
			sb.AppendLine("マークした項目は、非表示フィルタで表示のON/OFFを切り替えることができます。");
			sb.AppendLine("");
			sb.AppendLine("■フォルダ・ファイルスキップ設定");
			// One key set serves two settings, so the text explains the folder case and the file
			// case separately.
			sb.AppendLine("トグル操作：[Ctrl-→][x][5]");
			sb.AppendLine("（選択中の項目がフォルダの場合）");
			sb.AppendLine("フォルダスキップのマークを設定します。ひとつのフォルダあたり1個だけ設定できます。");
			sb.AppendLine("フォルダスキップを設定すると、その親フォルダから移動した際に、マークしたフォルダの奥に自動的に移動します。");
			sb.AppendLine("[Shift]キーを押しながらカーソルの左右の操作を行うと、スキップの設定を無視して通常のフォルダ移動を行うことができます。");
			sb.AppendLine("");
			sb.AppendLine("（選択中の項目がファイルの場合）");
			sb.AppendLine("フォルダの代表画像をマークします。");
			sb.AppendLine("このマークが設定されているフォルダについては、画面左部の一覧で選択されたとき、フォルダ内にある最初のファイルではなく、マークされたファイルの画像が画面に表示されます。");
			sb.AppendLine("");
			sb.AppendLine("■ショートカット設定");
			sb.AppendLine("キー操作：[Ctrl-←]");
			sb.AppendLine("選択中の項目について、親フォルダにショートカットを作成します。");
			sb.AppendLine("ショートカットはファイル・フォルダ一覧に表示され、その他のファイル・フォルダと同等に画像を表示したり、フォルダに移動したりすることができます。");
			sb.AppendLine("");
			sb.AppendLine("【表示フィルタ】");
			sb.AppendLine("■ブックマークフィルタ（フォルダ）");
			// Each filter entry lists a plain key and a modified key, each toggling between a
			// filtered view and showing everything.
			sb.AppendLine("マークだけを表示する/すべて表示する：[Enter]　マーク以外を表示する/すべて表示する：[Shift-Enter]");
			sb.AppendLine("ブックマーク設定したフォルダの項目について、表示のON/OFFを切り替えます。");
			sb.AppendLine("[Enter]では、ブックマーク設定したフォルダだけが表示されます。");
			sb.AppendLine("[Shift-Enter]では、ブックマーク設定したフォルダ以外を表示します。");
			sb.AppendLine("");
			sb.AppendLine("■ブックマークフィルタ（ファイル）");
			sb.AppendLine("マークだけを表示する/すべて表示する：[Ctrl-Enter]　マーク以外を表示する/すべて表示する：[Ctrl-Shift-Enter]");
			sb.AppendLine("ブックマーク設定したファイルについて、表示のON/OFFを切り替えます。");
			sb.AppendLine("[Enter]では、ブックマーク設定したファイルだけが表示されます。");
			sb.AppendLine("[Shift-Enter]では、ブックマーク設定したファイル以外を表示します。");
			sb.AppendLine("");
			sb.AppendLine("■非表示フィルタ");
			sb.AppendLine("マークを隠す/表示する：[H]　マーク以外を隠す/表示する：[Shift-H]");
			sb.AppendLine("非表示設定した項目について、表示のON/OFFを切り替えます。");
			sb.AppendLine("[H]では、非表示設定した項目が一覧上で非表示になります。");
			sb.AppendLine("[Shift-H]では、非表示設定した項目だけを一覧に表示します。");
			sb.AppendLine("");
			sb.AppendLine("■テキストフィルタ");
			sb.AppendLine("キー操作：[Ctrl-F]");
			sb.AppendLine("[Ctrl-F]で、ファイル・フォルダ一覧の上部にあるテキストエリアがフォーカスされます。");
			// The text filter is described as applying on focus loss, matching anywhere in the
			// name and ignoring letter case.
			sb.AppendLine("テキストボックスに何らかの入力をしてフォーカスアウト（[Enter]を押すなど）すると、入力したテキストでファイル・フォルダ一覧がフィルタされます。");
			sb.AppendLine("中間一致でヒットします。アルファベットの大文字・小文字は無視されます。");
			sb.AppendLine("");
			sb.AppendLine("【その他】");
			sb.AppendLine("■Explorer表示");
			sb.AppendLine("キー操作：[Ctrl-W]");
			sb.AppendLine("選択中のフォルダをExplorerで開きます。");
			sb.AppendLine("");
			sb.AppendLine("■ヘルプ表示");
			sb.AppendLine("キー操作：[?]");
			sb.AppendLine("ヘルプ（このダイアログ）を表示します。");
			
			// The whole text is assigned once after building, replacing whatever the box held
			// before.
			this.helpText.Text = sb.ToString();
		}

		void closeButton_Click(object sender, EventArgs e)
		{
			// The OK button does nothing besides closing the form; no dialog result is set here or
			// in the designer part.
			this.Close();
		}
	}
}
