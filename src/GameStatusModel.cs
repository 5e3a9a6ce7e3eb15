using System;

/// <summary>The game status a room shares: both players, a total score, a time and ball ids.</summary>
[Serializable]
public class GameStatusModel
{
	public PlayerModel[] players = new PlayerModel[2];
	public int total;
	public int time;
	public int[] balls;
}
