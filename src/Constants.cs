/// <summary>
/// 定数
/// </summary>
public static class Constants
{
	/// <summary>
	/// Sprite names by ball id: 0-4 the colours, 5 the item, 6 the block, 7 the blast (diamond).
	/// </summary>
	public static readonly string[] ballSpriteNames = new string[] {
		"ball_00",
		"ball_01",
		"ball_02",
		"ball_03",
		"ball_04",
		"ball_item",
		"ball_block",
		"ball_diamond",
	};
}
