/*
 * Keeps the player's persistent progress in one static SaveField: review and tutorial flags,
 * battle, win, loss and totalBurstCount totals, current and best win streaks, the chosen costume,
 * a tips index and a versus flag. Save passes the whole object to SaveData.Save. Load replaces it
 * only when SaveData.Load returns an object, so a null result keeps the values already in memory.
 * Both methods always return true.
 */
using System;

/// <summary>
/// セーブデータ
/// </summary>
public static class CustomSaveData
{
    // ------------------------------------------------------------------------

	[Serializable]
	public class SaveField
    {
		// アプリのレビューを実行したか
		public bool reviewFlag = false;

		// チュートリアル
		public bool tutorialSingle = false;
		public bool tutorialMulti = false;

		// 総対戦回数
		public int totalBattleCount = 0;
		// 総勝利回数
		public int totalWinCount = 0;
		// 総敗北回数
		public int totalLoseCount = 0;
		// バブルを出した総回数
		public int totalBurstCount = 0;

		public int localWinCount = 0;
		// 連勝数
		public int nowConsecutiveCount = 0;
		// 最大連勝数
		public int maxConsecutiveCount = 0;

		// 使用した(している)マカロンの衣装
		public MacaroonController.COSTUME macaroonCostume = MacaroonController.COSTUME.NORMAL_00;
		// 最大着せ替えの衣装数
		public MacaroonController.COSTUME maxCostumeIndex = MacaroonController.COSTUME.NORMAL_01;

		// Tips
		public int tipsIndex = 0;

		// 今対戦している相手がVSか
		public bool nowVersusFlag = false;
    }

    // ------------------------------------------------------------------------

	public static CustomSaveData.SaveField save_field = new CustomSaveData.SaveField();

    // ------------------------------------------------------------------------

    // サーブデータをセーブする.
    public static bool Save()
    {
		SaveData.Save<SaveField>( save_field );

        return true;
    }

    // サーブデータをロードする.
    public static bool Load()
    {
		SaveField check = SaveData.Load<SaveField>();

		if ( check != null ) save_field = check;

        return true;
    }

    // ------------------------------------------------------------------------
}
