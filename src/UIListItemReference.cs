/*
 * Fills this object at Awake with ten prefab instances, each attached as a child with the
 * ResetLocalTransform option.
 */
using UnityEngine;

public class UIListItemReference : MonoBehaviour {
	#region Field && Property

	[SerializeField]
	private GameObject prefab;

	#endregion

	#region MonoBehaviour
	private void Awake() {
		for(int i = 0 ; i < 10 ; i++) {
			GameObject go = Instantiate(this.prefab) as GameObject;
			Telsatix.GameLibrary.UnityUtility.AttachChild(this.transform, go.transform, Telsatix.GameLibrary.AttachChildOptions.ResetLocalTransform);
		}
	}
	#endregion
}
