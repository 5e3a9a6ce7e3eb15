/*
 * Puts one prefab instance under this object at Awake. While the object is selected in the editor,
 * it draws a yellow wire box sized to that prefab's NGUI widget bounds.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Extension/UIPlaceHolder")]
public class UIPlaceHolder : MonoBehaviour {
	#region Field && Property

	[SerializeField]
	private GameObject prefab;

	#endregion

	#region MonoBehaviour
	private void Awake() {
		GameObject go = Instantiate(this.prefab) as GameObject;
		Telsatix.GameLibrary.UnityUtility.AttachChild(this.transform, go.transform, Telsatix.GameLibrary.AttachChildOptions.ResetLocalTransform);
	}

	private void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		if(null != this.prefab) {
			// A throwaway instance is made only to measure its bounds and is removed with
			// DestroyImmediate before returning.
			GameObject go = Instantiate(this.prefab) as GameObject;
			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(go.transform);
			Vector3 scale = this.transform.lossyScale;
			Vector3 size = bounds.size;
			Gizmos.DrawWireCube(this.transform.TransformPoint(bounds.center), new Vector3(scale.x * size.x, scale.y * size.y, scale.z * size.z));
			DestroyImmediate(go);
		}
	}
	#endregion
}
