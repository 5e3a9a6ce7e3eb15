/*
 * Listens for removals from the circle tagged "Circle" and, for each removal report with a chain
 * count of 2 or more, spawns a combo text at the reported screen center. It unsubscribes when
 * destroyed.
 */
using UnityEngine;

public class ComboCountSpawner : MonoBehaviour {

    [SerializeField]
    private GameObject comboCountTextPrefab;

    private Circle circle;
    
    [SerializeField]
    private float scaleFactor = 1.0f;

    private void Awake() {
        var circleGameObject = GameObject.FindGameObjectWithTag("Circle");
        if (circleGameObject != null) {
            circle = circleGameObject.GetComponent<Circle>();
            circle.onRemoveDelegate += HandleRemovedFromCircle;
        }
    }

    private void OnDestroy() {
        if (circle != null) {
            circle.onRemoveDelegate -= HandleRemovedFromCircle;
        }
    }

    private void HandleRemovedFromCircle(int n, Ball[] balls, Vector3 center, Vector3[] positions, int chainCount, bool removeByItem) {
        // Chain count 1, as RemoveId always reports, shows no combo text.
        if (chainCount < 2) {
            return;
        }

        var obj = Instantiate(comboCountTextPrefab) as GameObject;
		var text = obj.GetComponent<ComboCountText2>();

        // Scaling is applied before Play, which halves it again for non-player texts.
        text.transform.localScale = Vector3.one * scaleFactor;
		text.Play(true, chainCount, center, null);
    }
}
