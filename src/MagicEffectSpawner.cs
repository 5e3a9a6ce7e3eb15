using UnityEngine;

/// <summary>
/// ボールが入った時のエフェクト
/// </summary>
public class MagicEffectSpawner : Singleton<MagicEffectSpawner>
{
	[SerializeField]
	private GameObject effectPrefab;

	/// <summary>
	/// The effect at the world point (main camera) of a screen position; nothing without a prefab.
	/// </summary>
	public void Effect_Add( Vector3 screenPosition )
	{
		if ( effectPrefab == null )
		{
			return;
		}
		Vector3 worldPosition = Camera.main.ScreenToWorldPoint( screenPosition );
		worldPosition.z = -10.0f;
		GameObject obj = Instantiate( effectPrefab ) as GameObject;
		obj.transform.position = worldPosition;
	}
}
