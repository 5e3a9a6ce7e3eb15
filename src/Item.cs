/// <summary>
/// アイテム
/// </summary>
public class Item
{
    /// <summary>
    /// アイテムの種類 (GameController.BonusItems)
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Clears every ball of one colour from the ring.
        /// </summary>
        ERASE_COLOR,
    }
}
