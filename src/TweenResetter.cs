/*
 * When disabled, rewinds every UITweener on this object, sets the object's local scale back to one
 * and leaves each tween disabled.
 */
using UnityEngine;

public class TweenResetter : MonoBehaviour {
	private UITweener[] tweens;
	
	// Use this for initialization
	void Awkae () {
		tweens = GetComponents<UITweener>();
	}
	
	void OnDisable() {
		if(tweens == null) {
			tweens = GetComponents<UITweener>();
		}
		
		if(tweens != null) {
			foreach(UITweener tween in tweens) {
				tween.Reset();
				tween.gameObject.transform.localScale = Vector3.one;
				tween.enabled = false;
			}
		}
	}
}
