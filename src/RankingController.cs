using UnityEngine;

/// <summary>
/// ランキング (Common/RankingController). Nothing in the game calls its members.
/// </summary>
public class RankingController : MonoBehaviour
{
}
