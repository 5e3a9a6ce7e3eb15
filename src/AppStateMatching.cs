/*
 * Application state for online matching. On entry it opens the matching UI, notifies the game
 * controller, and fades in. After the fade it resets the MatchingController and starts matching
 * with a copy of the current ball IDs. When matching finishes, both players' scores, names, wins
 * and bursts are stored on the controller and passed to the multi-start screen, and the state
 * machine moves to MULTISTART. On exit it only closes the matching UI.
 */
using UnityEngine;

public class AppStateMatching : State<ApplicationManager> {

    public override void OnEnter() {
		if (App.UI.Matching != null) {
            App.UI.Matching.Open();
		}
        App.GameControl.SendMessage("OnCompleteMatchingFadeOut");
        App.UI.FadeIn(() => {
            App.GameControl.SendMessage("OnCompleteMatchingFadeIn");
            // The ball IDs are copied so the matching controller gets its own array rather than
            // BallGenerator's shared one.
            int[] wkBall = new int[BallGenerator.ball_data.ballIds.Length];
            System.Array.Copy(BallGenerator.ball_data.ballIds,wkBall,BallGenerator.ball_data.ballIds.Length);
            Singleton<MatchingController>.GetInstance().Reset();
            Singleton<MatchingController>.GetInstance().StartMatching(wkBall);
            // A handler is subscribed on each entry, after Reset and StartMatching. The status
            // argument is never checked, so any finish leads to MULTISTART.
            Singleton<MatchingController>.GetInstance().onMatchingFinished += (status,player, rival) =>
            {
                Singleton<MatchingController>.GetInstance().PlayerResultRate = player.score;
                Singleton<MatchingController>.GetInstance().RivalResultRate = rival.score;
                Singleton<MatchingController>.GetInstance().PlayerName = player.player.name;
                Singleton<MatchingController>.GetInstance().RivalName = rival.player.name;
                Singleton<MatchingController>.GetInstance().PlayerResultWin = player.win;
                Singleton<MatchingController>.GetInstance().RivalResultWin = rival.win;
                Singleton<MatchingController>.GetInstance().PlayerResultBurst = player.burst;
                Singleton<MatchingController>.GetInstance().RivalResultBurst = rival.burst;
                //相手のスコア設定
                App.UI.MultiStart.SetPlayersStatus(player, rival);

                App.State.Change(ApplicationManager.STATE.MULTISTART);
            };
        }, 1.0f);
        Native.TrackPageView("/multi/matching");
    }

    public override void OnExit()
    {
		if (App.UI.Matching!= null) {
            App.UI.Matching.Close();
		}

    }


    void SetPlayersStatus(PlayerModel player, PlayerModel rival)
    {

    }
}
