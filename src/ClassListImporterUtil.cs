using UnityEngine;

/// <summary>
/// 階級のインポート機能
/// </summary>
class ClassListImporterUtil
{
	/// <summary>
	/// Keyword for the class list import; UnlockListImporterUtil holds the same value.
	/// </summary>
	public static readonly string KEY_WORD = "メッセージ";
}
