using System;

/// <summary>The room's game status with its sequence number (0 until the first update).</summary>
[Serializable]
public class GameStatusInfoModel
{
	public int seq;
	public GameStatusModel status;
}
