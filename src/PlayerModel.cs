using System;

/// <summary>One player's side of the shared game status.</summary>
[Serializable]
public class PlayerModel
{
	public MemberModel player;
	public int avatarIndex;
	public int win;
	public int conwin;
	public int rate;
	public int score;
	public int burst;
}
