namespace Norvitix
{
	/// <summary>
	/// 一覧と詳細表示の比較状態（値はステータスイメージの番号）
	/// </summary>
	public enum eCompareStatus
	{
		None		= 0,	// 差分なし
		Modified	= 1,	// 相違
		New			= 2,	// 欠損（このフォルダにファイルがない）
	}
}
