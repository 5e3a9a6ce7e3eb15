/*
 * Flies an attack projectile along a three-point Bezier curve, then spawns a hit effect and adds
 * obstruction balls to the opposing circle. Init must run before Play, because it sets the path,
 * the duration and the first effect. ApplyBigSize upgrades the sprite, the texture and the ball
 * count. Play's coroutine waits for the flight and for ball generation, delivers the balls, and
 * destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;

public class AttackChoco : MonoBehaviour
{
	public enum SIZE
	{
		SMALL = 0,
		MEDIUM,
		BIG,

		NUM
	}

	[SerializeField]
	private GameObject m_EffectBigSizePrefab;

	/// <summary>
	/// These arrays are indexed by SIZE, so each needs entries for SMALL, MEDIUM and BIG.
	/// </summary>
	public Texture2D[]	BigSizeTex				= new Texture2D[(int)SIZE.NUM];
	public GameObject[] HitEffectPrefab			= new GameObject[(int)SIZE.NUM];
	public GameObject[] AttackEffectPrefab		= new GameObject[(int)SIZE.NUM];

	private Renderer		m_Render;
	private exSprite		m_Sprite;
	private Material		m_Material;
	private float			m_Size				= 1.0f;
	private Vector3[]		m_MovePosition		= new Vector3[3];
	private Vector3			m_Width1			= new Vector3(240, 240, 0);
	private Vector3			m_Width2			= new Vector3(360, 360, 0);
	private SIZE			m_SizeKind;
	/// <summary>
	/// Counts ball pairs delivered on hit; it starts at 1 and grows by one with each ApplyBigSize
	/// call.
	/// </summary>
	int						m_OjamaCount		= 1;
	bool					m_RivalFlag;
	float					m_Time				= 0.8f;

	GameObject				m_AttackObj;

	public void Init(Vector3 start, Vector3 end, bool rival)
	{
		m_Render		= renderer;
		m_Sprite		= GetComponent<exSprite>();
		m_Material		= renderer.material;
		m_SizeKind		= SIZE.SMALL;
		m_RivalFlag		= rival;
		m_OjamaCount	= 1;
		m_Time			= 1.0f;
		m_AttackObj		= null;

		if(m_Render != null)
		{
			m_Render.enabled = false;
		}
		
		m_MovePosition[0] = start;
		// A player attack curves through a control point offset by +240 on x and y from the
		// midpoint and lasts 0.6 s. A rival attack bows the other way by 360 and lasts 1.5 s.
		if(!m_RivalFlag)
		{
			m_Time			= 0.6f;
			m_MovePosition[1] = Vector3.Lerp(start, end, 0.5f) + m_Width1;
		}
		else
		{
			m_Time			= 1.5f;
			m_MovePosition[1] = Vector3.Lerp(start, end, 0.5f) - m_Width2;
		}

		m_MovePosition[2] = end;

		transform.position		= m_MovePosition[0];
		transform.localScale	= new Vector3(m_Size, m_Size, m_Size);

		CreateAttackObject();

		App.Sound.PlaySE("ATTACK");
	}

	public void Release()
	{
		ReleaseAttackObj();
	}
	public void ReleaseAttackObj()
	{
		if(null != m_AttackObj)
		{
			Destroy(m_AttackObj);
			m_AttackObj = null;
		}
	}

	public void CreateAttackObject()
	{
		ReleaseAttackObj();
		// The effect matches the current size; it replaces any earlier one and is parented with
		// zero offset, so it moves with the projectile.
		m_AttackObj = Instantiate(AttackEffectPrefab[(int)m_SizeKind]) as GameObject;
		if(null != m_AttackObj)
		{
			m_AttackObj.transform.parent = this.transform;
			m_AttackObj.transform.localPosition = Vector3.zero;
		}

	}

	public void ApplyBigSize()
	{
		App.Sound.PlaySE("ATTACK");
		var			bigSizeEffectObj	= Instantiate(m_EffectBigSizePrefab) as GameObject;
		if( bigSizeEffectObj != null ) bigSizeEffectObj.transform.position = this.m_MovePosition[0];
		// サイズを大きくする
		m_SizeKind = (SIZE)((int)m_SizeKind + 1);
		m_OjamaCount++;
		if(m_SizeKind >= SIZE.NUM)
		{
			m_SizeKind = SIZE.BIG;
		}

		if(m_SizeKind == SIZE.SMALL)
		{
			m_Sprite.width = 69.0f;
			m_Sprite.height = 69.0f;
		}
		if(m_SizeKind == SIZE.MEDIUM)
		{
			m_Sprite.width = 90.0f;
			m_Sprite.height = 115.0f;
		}
		if(m_SizeKind == SIZE.BIG)
		{
			m_Sprite.width = 110.0f;
			m_Sprite.height = 170.0f;
		}

		m_Material.SetTexture("_MainTex", BigSizeTex[(int)m_SizeKind]);
	}
	IEnumerator IE_BigSize()
	{
		iTween.ValueTo(gameObject, iTween.Hash(
			  "from", 0.0f
			, "to", 1.0f
			, "time", 0.4f
			, "easetype", iTween.EaseType.easeInCirc
			, "onupdate", (Action<float>)((v) => {
				float		val		= m_Size;
				val					+= v;
				transform.localScale = new Vector3(val, val, val);
			})
			, "oncomplete", (Action<float>)((v) => {
				++m_Size;
			})
			));

		yield break;
	}
	public void Play()
	{
		StartCoroutine(IE_PlayGrowingAnimation());
	}

	IEnumerator IE_PlayGrowingAnimation()
	{
		bool	flightEnded = false;
		iTween.EaseType type = iTween.EaseType.easeInSine;
		if(m_RivalFlag)
		{
			type = iTween.EaseType.easeInCubic;
		}
		// Tweens a parameter from 0 to 1 over m_Time; each update places the object on the curve
		// and spins it through up to 720 degrees.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0.0f
			, "to", 1.0f
			, "time", m_Time
			, "easetype", type
			, "onupdate", (Action<float>)((v) => {
				transform.position		= Common.Bezier(m_MovePosition, v);
				transform.rotation		= Quaternion.Euler(0.0f, 0.0f, v * 720.0f);
			})
			, "oncomplete", (Action<float>)((v) => {
				flightEnded = true;
			})
			));
		while(!flightEnded){yield return new WaitForEndOfFrame();}
		// The hit waits for as long as the game state reports generation in progress.
		while (AppStateGame.Instance.waitForGenerating)
		{
			yield return new WaitForEndOfFrame();
		}

		GameObject		obj	= Instantiate(HitEffectPrefab[(int)m_SizeKind]) as GameObject;
		if(null != obj)
		{
			obj.transform.position = m_MovePosition[2];
			Vector3 temp = obj.transform.position;
			temp.z -= 1.0f;
			obj.transform.position = temp;
		}

		Vector3		pos		= GameUI.GetInstance().GetPlayerCircleFramePosition();

		App.Sound.PlaySE("OJAMA");

		if(m_RivalFlag)
		{
			GameUI.GetInstance().KumaControl.PlayAnim(KumaController.ACTION.OJAMA, false);
		}

		// A player attack delivers nothing once the rival circle already holds 25 or more balls.
		if(!m_RivalFlag && BattleManager.GetInstance().rivalCircle.balls.Count >= 25)
		{
			Destroy(gameObject);
			yield break;
		}

		// Two balls are delivered per count, so after one ApplyBigSize four balls go out. Rival
		// attacks build each ball at the player frame position and insert it at a random index
		// among the player's current balls.
		for(int i = 0; i < m_OjamaCount * 2; ++i)
		{
			if(!m_RivalFlag)
			{
				BattleManager.GetInstance().rivalCircle._AddBall(6);
			}
			else
			{
				Ball blockBall = BallGenerator.GenerateBall(6, BallGenerator.OWNER.PLAYER);
				blockBall.transform.position = pos;
				BattleManager.GetInstance().playerCircle.AddBlockBall(
					UnityEngine.Random.Range(0
						, BattleManager.GetInstance().playerCircle.balls.Count)
					, blockBall);
			}
		}

		Destroy(gameObject);
		yield break;
	}
}
