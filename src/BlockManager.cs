using UnityEngine;

/// <summary>
/// おじゃま管理
/// Made by BattleManager as its child. In versus play a chain charges a chocolate at the player's
/// frame (one size up for each further link); when the chain ends ShotOjama sends it to the rival.
/// An ojama from the rival flies from the rival's frame to the player's. The chocolates add the
/// blocks themselves when they land.
/// </summary>
public class BlockManager : AppStateGameEventReceiverBase
{
	[SerializeField]
	private GameObject attackChocoPrefab;
	[SerializeField]
	private GameObject allDeleteEffectPrefab;

	// 溜めている攻撃 (撃つまで), null when none
	public AttackChoco attackChoco;
	// 飛んでくる攻撃, null when none in flight
	public AttackChoco attackRivalChoco;

	private int m_OjamaCount;

	public override void RegisterEvents(AppStateGame gameState)
	{
		gameState.RemovedFromCircle += HandleRemovedFromCircle;
	}

	public override void UnregisterEvents(AppStateGame gameState)
	{
		gameState.RemovedFromCircle -= HandleRemovedFromCircle;
	}

	/// <summary>
	/// 全消し演出 (nothing without an effect prefab)
	/// </summary>
	public void PlayAllDeleteEffect(Vector3 position)
	{
		if (allDeleteEffectPrefab != null)
		{
			GameObject obj = Instantiate(allDeleteEffectPrefab) as GameObject;
			obj.transform.position = position;
		}
	}

	/// <summary>
	/// 溜めた攻撃を撃つ: plays the charged chocolate and tells the rival how many ojama it holds.
	/// Circle calls this each quiet frame, so it does nothing with no charge.
	/// </summary>
	public void ShotOjama()
	{
		if (attackChoco == null)
		{
			return;
		}
		attackChoco.Play();
		attackChoco = null;

		int count = m_OjamaCount;
		m_OjamaCount = 0;
		BattleManager.GetInstance().SendGameMessage(count);
	}

	/// <summary>
	/// 相手からの攻撃: count ojama fly from the rival's frame to the player's.
	/// </summary>
	public void ReceiveOjama(int count)
	{
		attackRivalChoco = CreateAttackChoco(
			GameUI.GetInstance().GetRivalCircleFramePosition(),
			GameUI.GetInstance().GetPlayerCircleFramePosition(), true);
		for (int i = 1; i < count; i++)
		{
			attackRivalChoco.ApplyBigSize();
		}
		attackRivalChoco.Play();
	}

	private AttackChoco CreateAttackChoco(Vector3 start, Vector3 end, bool rival)
	{
		GameObject obj = Instantiate(attackChocoPrefab) as GameObject;
		obj.transform.parent = transform;
		AttackChoco choco = obj.GetComponent<AttackChoco>();
		choco.Init(start, end, rival);
		return choco;
	}

	private void HandleRemovedFromCircle(object sender, RemovedFromCircleEventArgs e)
	{
		// 2連鎖目から溜める
		if (!App.GameControl.IsMultiPlaying || e.ChainCount < 2)
		{
			return;
		}
		if (attackChoco == null)
		{
			attackChoco = CreateAttackChoco(
				GameUI.GetInstance().GetPlayerCircleFramePosition(),
				GameUI.GetInstance().GetRivalCircleFramePosition(), false);
			m_OjamaCount = 1;
		}
		else
		{
			attackChoco.ApplyBigSize();
			m_OjamaCount++;
		}
	}
}
