using UnityEngine;

public class SwfAutoDestroy : MonoBehaviour {

	private MovieClipBehaviour m_MovieClip;

	// Use this for initialization
	void Start () {
		m_MovieClip = GetComponent<MovieClipBehaviour>();
	}

	// Update is called once per frame
	void Update () {
		// A component not yet found in Start leaves the field null, and then nothing is ever
		// destroyed.
		if(null != m_MovieClip && false == m_MovieClip.movieClip.isPlaying) {
			Destroy(this.gameObject);
		}
	}
}
