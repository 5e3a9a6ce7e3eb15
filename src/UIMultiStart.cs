/*
 * Fills the name and rank labels for both players and copies the same data to the BattleStatusUI
 * singleton when one exists. On opening, it waits m_DisplayTime seconds before switching the
 * application state to GAME.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 対戦開始画面
/// Shows both players' names and ranks, then enters the game after m_DisplayTime seconds.
/// </summary>
public class UIMultiStart : UIScreen
{
    [SerializeField]
    private exSpriteFont m_PlayerNameLabel;
    [SerializeField]
    private exSpriteFont m_PlayerRankLabel;
    [SerializeField]
    private exSpriteFont m_RivalNameLabel;
    [SerializeField]
    private exSpriteFont m_RivalRankLabel;

    [SerializeField]
    private float m_DisplayTime = 2.0f;

    /// <summary>
    /// 対戦者のステータスをセット
    /// </summary>
    public void SetPlayersStatus(PlayerModel player, PlayerModel rival)
    {
        string playerName = GetName(player);
        // The rank text comes from the win count, passed through GetClassList.
        string playerRank = App.GameControl.GetClassList(player.win);
        string rivalName = GetName(rival);
        string rivalRank = App.GameControl.GetClassList(rival.win);

        // 名前が無い場合は自分の表記
        SetLabel(m_PlayerNameLabel, string.IsNullOrEmpty(playerName) ? App.UI.GetCommonMessage(Message.Common_msg.ME) : playerName);
        SetLabel(m_PlayerRankLabel, playerRank);
        SetLabel(m_RivalNameLabel, rivalName);
        SetLabel(m_RivalRankLabel, rivalRank);

        BattleStatusUI status = Singleton<BattleStatusUI>.GetInstance();
        if (status != null)
        {
            // The raw name goes through here, so an empty player name stays empty instead of
            // taking the ME text.
            status.SetPlayerStatus(playerName, playerRank);
            status.SetRivalStatus(rivalName, rivalRank);
        }
    }

    public override void Open()
    {
        base.Open();
        // The coroutine belongs to this object, so closing the screen before the wait ends stops
        // it and no state change follows.
        StartCoroutine(WaitAndStartGame());
    }

    private IEnumerator WaitAndStartGame()
    {
        yield return new WaitForSeconds(m_DisplayTime);

        // An error during the display has already left this state.
        if (App.State.CurrentStateNo == ApplicationManager.STATE.MULTISTART)
        {
            App.State.Change(ApplicationManager.STATE.GAME);
        }
    }

    private static string GetName(PlayerModel model)
    {
        // A missing model or player gives an empty name. Only the player label replaces that with
        // the ME text; the rival label stays empty.
        if (model == null || model.player == null)
        {
            return string.Empty;
        }
        return model.player.name;
    }

    private static void SetLabel(exSpriteFont label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }
}
