using UnityEngine;

/// <summary>
/// 解禁リストのインポート機能
/// </summary>
class UnlockListImporterUtil
{
	/// <summary>
	/// Keyword for the unlock list import; ClassListImporterUtil holds the same value.
	/// </summary>
	public static readonly string KEY_WORD = "メッセージ";
}
