using UnityEngine;

public class Halo : MonoBehaviour
{
	private Vector3 m_BaseScale = Vector3.zero;

	/// <summary>
	/// Sits at pos and pulses its scale between 1 and 1.2 times its own until stopped.
	/// </summary>
	public void Play(Vector3 pos)
	{
		if (m_BaseScale == Vector3.zero)
		{
			m_BaseScale = transform.localScale;
		}
		transform.position				= pos;

		// Stops earlier tweens so repeated calls do not stack pulses.
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 1.2f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeInOutSine,
			"looptype", iTween.LoopType.pingPong,
			"onupdate", (System.Action<float>)((float v) => {
				transform.localScale = new Vector3(m_BaseScale.x * v, m_BaseScale.y * v, m_BaseScale.z);
			})));
	}
	public void Stop()
	{
		iTween.Stop(gameObject);
		if (m_BaseScale != Vector3.zero)
		{
			transform.localScale = m_BaseScale;
		}
	}
}
