/*
 * Destroys its game object once its particle system stops playing; without a particle system, the
 * object remains.
 */
using UnityEngine;

public class AutoRemover : MonoBehaviour
{
	private ParticleSystem m_Particle;

	void Start ()
	{
		m_Particle = GetComponent<ParticleSystem>();
	}

	void Update ()
	{
		if (m_Particle != null)
		{
			if (!m_Particle.isPlaying) { Destroy(gameObject); }
		}
	}
}
