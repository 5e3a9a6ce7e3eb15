using UnityEngine;

public class ParticleEffectAdjust : MonoBehaviour {

	ParticleSystem m_Particle;
	ParticleSystem[] m_Child;

	// Use this for initialization
	public void Init ( float per )
	{
		// Multiplies the current values, so repeated calls compound: per 0.5 twice leaves a
		// quarter of the size and speed.
		m_Particle = GetComponent<ParticleSystem>();

		if ( m_Particle != null ) {
			m_Particle.startSize  = m_Particle.startSize * per;
			m_Particle.startSpeed = m_Particle.startSpeed * per;
		}

		m_Child = transform.GetComponentsInChildren<ParticleSystem>();

		if ( m_Child != null ){
			for ( int i = 0; i < m_Child.Length; ++i ) {
				// The list holds the root's own system too, already scaled above.
				if ( m_Child[ i ] == m_Particle ) continue;

				m_Child[ i ].startSize  = m_Child[ i ].startSize * per;
				m_Child[ i ].startSpeed = m_Child[ i ].startSpeed * per;
			}
		}
	}
}
