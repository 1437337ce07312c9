namespace Emi2
{
    /// <summary>
    /// 戻るボタンで使う情報のクラス
    /// </summary>
    internal class ReturnPathDto
    {
        /// <summary>
        /// 選択していたディレクトリのパス
        /// </summary>
        public string fullPath { get; set; }

        /// <summary>
        /// 移動して、選択していたアイテムの表示名
        /// </summary>
        public string selectedItemDisplayName { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="selectedItemDisplayName"></param>
        public ReturnPathDto(string fullPath, string selectedItemDisplayName)
        {
            // Both values are stored as given, with no check for null or empty, so whoever uses
            // this record to go back must handle missing values.
            this.fullPath = fullPath;
            this.selectedItemDisplayName = selectedItemDisplayName;
        }
    }
}
