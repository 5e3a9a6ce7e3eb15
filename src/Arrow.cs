/*
 * Places the object 100 units above the given point and bobs it 20 units down and back until Stop
 * is called.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public void Play(Vector3 pos)
	{
		pos								+= Vector3.up * 100;
		transform.position				= pos;

		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject, iTween.Hash(new object[]
			{
				"position", pos + Vector3.down * 20.0f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInOutSine,
				"looptype", iTween.LoopType.pingPong
			}));
	}
	public void Stop()
	{
		iTween.Stop(gameObject);
	}
}
