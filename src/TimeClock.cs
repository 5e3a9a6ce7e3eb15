/*
 * Turns the "Spear" child sprite like a clock hand to show battle time, and moves itself and its
 * linked TimeGauge2 between single and multi layouts.
 */
using UnityEngine;

public class TimeClock : Singleton<TimeClock> {
	private exSprite m_Sprite;

	public TimeGauge2 TimeGaugeObj;

	// Use this for initialization
	public void Initialize () {
		if(m_Sprite == null) {
			GameObject go = this.transform.FindChild("Spear").gameObject;

			if(go != null) {
				m_Sprite = go.GetComponent<exSprite>();
			}
		}
	}

	public void SetClock(float time){
		Initialize();

		Vector3 rot = Vector3.zero;
		// E.g. time equal to battleTimeMax gives angle 360 and z -0.5; half of it gives z 179.5.
		float angle = (time / GameParams.battleTimeMax) * 360;
		rot.z = 360 - angle - 0.5f;

		if(m_Sprite != null) {
			m_Sprite.transform.rotation = Quaternion.Euler(rot); 
		}
	}

	public void SetLayout(bool multi) {
		if(multi) {
			this.transform.localPosition = new Vector3(0, -115, -21);
		}else{
			this.transform.localPosition = new Vector3(0, -50, -21);
		}
		TimeGaugeObj.SetLayout(multi);
	}
}
