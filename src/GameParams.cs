using UnityEngine;

/// <summary>
/// ゲームパラメータ
/// Plain settings of a game; times are in seconds, scores in points and the bonuses are
/// multipliers of a removal's score.
/// </summary>
public static class GameParams
{
	// 全消しボーナス
	public static int AllDeleteBonus = 1000;
	// 全消しから次のサークルが出るまでの時間
	public static float waitingTimeForNextCircle = 1.0f;
	// 対戦時間
	public static float battleTimeMax = 60.0f;
	// 残り時間の警告 (battleTimeMax - warningTime から)
	public static float warningTime = 10.0f;
	// この連鎖数からシューターのボールがダイヤになる
	public static int blastChainCount = 3;

	// 連鎖ごとの基本点 (1連鎖, 2連鎖, 3連鎖以上)
	public static int ScoreCombo1 = 100;
	public static int ScoreCombo2 = 200;
	public static int ScoreCombo3 = 300;
	// ダイヤで消した時の倍率
	public static float SpecialDiamondBonus = 2.0f;
	// 4個以上まとめて消した時の倍率
	public static float Remove4Bonus = 1.5f;

	// タイムアップ・勝利演出の位置
	public static Vector3 SwfEffectPosition = new Vector3(0.0f, 0.0f, -50.0f);
}
