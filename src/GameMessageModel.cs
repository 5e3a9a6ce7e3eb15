using System;

/// <summary>A game message relayed to the room during versus play.</summary>
[Serializable]
public class GameMessageModel
{
	public int score;
	public int[] balls;
	public int ojama;
	public bool burst;
}
