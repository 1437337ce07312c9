/*
 * Represents one list entry, either a folder or a file, and derives two things from its name: the
 * text shown in the list and a string key for ordering entries. The parameterised constructor sets
 * the fields and then calls updateSortKey. The property setters do not rebuild the key, so
 * updateSortKey must be called again after FileName or IsDir change. getImagePath chooses which
 * stored path is loaded as the entry's image.
 */
namespace Emi2
{
	using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// EMIのリストに表示する要素(フォルダかファイル)を示すクラス
    /// </summary>
    internal class FileListElement
	{

		/// <summary>
		/// フォルダかどうか示すフラグ
		/// </summary>
		public bool IsDir { get; set; }

		/// <summary>
		/// ファイル名
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// 読み込み元パス
		/// </summary>
		public string FullPath { get; set; }

		/// <summary>
		/// フォルダ用画像パス
		/// </summary>
		public string DirImagePath { get; set; }

		/// <summary>
		/// フォルダならフォルダ名表示用の調整記号を付与した文字列
		/// </summary>
		public string DisplayName
		{
			get
			{
				if( IsDir )
				{
					return Emi2Context.MakeDirDisplayName( FileName );
				}
				else
				{
					return FileName;
				}
			}
		}

		/// <summary>
		/// ソート(ファイル順整列)用キー
		/// </summary>
		public string SortKey { get; set; }

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public FileListElement()
		{
			IsDir         = false;
			FileName      = null;
			FullPath      = null;
			DirImagePath  = null;
			SortKey       = null;
		}

		/// <summary>
		/// パラメータ付きコンストラクタ
		/// </summary>
		public FileListElement( bool isDir, string fileName, string fullPath )
		{
			IsDir         = isDir;
			FileName      = fileName;
			FullPath      = fullPath;
			DirImagePath  = null;
			//--- ソート用キーも作成する
			this.updateSortKey();
		}

		/// <summary>
		/// ToString 関数のオーバーライド
		/// </summary>
		public override string ToString() 
		{
			// Returning DisplayName means any control that renders items through ToString shows
			// the folder-adjusted name.
			return this.DisplayName;
		}

		/// <summary>
		/// 正規の画像としてアクセスするパスを返す
		/// </summary>
		internal string getImagePath()
		{
			string ret = Emi2Context.NOIMAGE_PATH_KEYWORD;

			// Folders yield DirImagePath, which both constructors leave null until a caller sets
			// it; files yield FullPath.
			if ( IsDir )
			{
				ret = DirImagePath;
			}
			else
			{
				ret = FullPath;
			}
			return ret;
		}

        /// <summary>
        /// SortKeyを作成する
        /// </summary>
        public void updateSortKey()
        {
            // A null or empty name gets a null key, not just a prefix. Full-width digits are made
            // ASCII so the [0-9] patterns match them, and the digits put in for 前編/中編/後編 are later
            // padded like any other number.
            if (this.FileName == null || this.FileName.Length == 0)
            {
                this.SortKey = null;
                return;
            }

            // 漫画などで使われる文言(前編/中編/後編)に対応するために、置換文字を使います
            string baseSortKey = this.FileName
                .Replace("前編", "_1_")
                .Replace("中編", "_2_")
                .Replace("後編", "_3_")
                .Replace("０", "0")
                .Replace("１", "1")
                .Replace("２", "2")
                .Replace("３", "3")
                .Replace("４", "4")
                .Replace("５", "5")
                .Replace("６", "6")
                .Replace("７", "7")
                .Replace("８", "8")
                .Replace("９", "9")
                .Replace("□", "!")
                .Replace("■", "\"");

            // いったん ファイル名を数値部分で分割し、数値以外の文字列を取り出します
            // Ex.) "12ab3456cd78" → ["", "ab", "cd", ""]
            var stringValuePartList = Regex.Split(
                baseSortKey, "[0-9]+").ToList();
            // 先頭の要素が空のままだと期待通り動作しない場合があるので取り除かれます
            if(0 < stringValuePartList.Count)
            {
                // A name starting with digits yields an empty first text part; dropping it keeps
                // both lists aligned by index for the loop below. Example "12ab3": ["", "ab", ""]
                // becomes ["ab", ""].
                if ("".Equals(stringValuePartList[0]))
                {
                    stringValuePartList.RemoveAt(0);
                }
            }

            // いったん ファイル名を数値以外の部分で分割し、数値の文字列を取り出します
            // Ex.) "12ab3456cd78" → ["12", "3456", "78"]
            var numberValuePartList = Regex.Split(
                baseSortKey, "[^0-9]+").ToList();
            // 先頭の要素が空のままだと期待通り動作しない場合があるので取り除かれます
            if (0 < numberValuePartList.Count)
            {
                // Likewise for names starting with text: "ab12cd3" gives ["", "12", "3"], which
                // becomes ["12", "3"].
                if ("".Equals(numberValuePartList[0]))
                {
                    numberValuePartList.RemoveAt(0);
                }
            }
            
            // 辞書の値を決めます  フォルダは頭に0、それ以外は頭に1を入れます
            bool isNumberStart = Regex.IsMatch(baseSortKey, "^[0-9]");
            string strValue = "";

            if (this.IsDir)
            {
                // The "0_" and "1_" prefixes place folder keys before file keys in a string
                // comparison.
                strValue = "0_";
            }
            else
            {
                strValue = "1_";
            }

            //大きい方の値が入っているリストの回数繰り返す
            var rep = Math.Max(numberValuePartList.Count, stringValuePartList.Count);
            for (var i = 0; i < rep; i++)
            {
                // The two lists can differ in length, so a missing slot counts as "". Example file
                // "ab12cd3": "1_" + "ab0000000012" + "cd0000000003", and the third pass adds
                // nothing.
                var strPart = i < stringValuePartList.Count ? stringValuePartList[i] : "";
                var numberPart = i < numberValuePartList.Count ? numberValuePartList[i] : "";
                if(0 < numberPart.Length)
                {
                    // Padding to ten digits makes character comparison follow numeric value: "2"
                    // becomes "0000000002" and sorts before "0000000010". Longer numbers are kept
                    // whole.
                    numberPart = numberPart.PadLeft(10, '0');
                }
                // Names that start with a digit emit each number before its text to keep the
                // original order; folder "12ab3" gives "0_0000000012ab0000000003".
                if (isNumberStart)
                {
                    strValue += numberPart;
                    strValue += strPart;
                } else
                {
                    strValue += strPart;
                    strValue += numberPart;
                }
            }
            this.SortKey = strValue;
        }

    }
}
