/*
 * Shows battle time by sliding the gauge material's main texture sideways, and places the gauge
 * for single or multi layout.
 */
using UnityEngine;

public class TimeGauge2 : Singleton<TimeGauge2> {
	private Renderer m_Render;

	public void SetTime(float time){
		// battleTimeMax maps to offset 0.5; half of it maps to 0.25.
		float offsetX = (time / GameParams.battleTimeMax) * 0.5f;

		Vector2 offset = Vector2.zero;
		offset.x = offsetX;

		if(m_Render == null) {
			m_Render = this.renderer;
		}

		if(m_Render != null) {
			m_Render.material.SetTextureOffset("_MainTex", offset);
		}
	}

	public void SetLayout(bool multi) {
		if(multi) {
			this.transform.localPosition = new Vector3(0, -115, -20);
		}else{
			this.transform.localPosition = new Vector3(0, -50, -20);
		}
	}
}
