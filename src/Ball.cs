using UnityEngine;

/// <summary>
/// ボール
/// One ball of a ring, of the shooter, or the ghost. The ring places it with UpdatePosition (local
/// to the circle); the animations run in Update over Time.deltaTime and move it meanwhile.
/// </summary>
public class Ball : MonoBehaviour
{
	public int id;
	// Circle gives each ball an arc of size squared
	public float size = 1.0f;
	public bool isItem;
	public bool isGhost;
	public int inCircleId;

	// アニメーション中フラグ
	public bool adding;
	public bool growing;
	public bool removing;
	public bool removed;
	public bool removeByItem;
	// 消える予告の点滅
	public bool removeBlink;
	public int chainCount;
	// 警告の震え
	public bool shaking;

	// 回転時のパーティクル (子オブジェクト)
	public ParticleSystem touchParticle;

	[SerializeField]
	private float growingTime = 0.2f;
	[SerializeField]
	private float addingTime = 0.15f;
	[SerializeField]
	private float swapTime = 0.2f;
	[SerializeField]
	private float itemShootTime = 0.3f;
	[SerializeField]
	private float removingTime = 0.3f;
	[SerializeField]
	private float burstTime = 0.6f;
	[SerializeField]
	private float shakeWidth = 2.0f;

	private enum MOVE
	{
		NONE,
		ADD,		// 射出位置からサークルの位置へ
		SWAP,		// 今の位置からサークルの位置へ
		ITEM,		// ワールド座標 from から to へ
		BURST,		// 外へ飛んで消える
	}

	private exSprite m_Sprite;
	private Color m_Color = Color.white;
	private Vector3 m_BaseScale = Vector3.one;
	private Vector3 m_CirclePosition;

	private MOVE m_Move = MOVE.NONE;
	private Vector3[] m_MovePath = new Vector3[3];
	private float m_MoveTime;
	private float m_MoveElapsed;
	private float m_GrowElapsed;
	private float m_RemoveElapsed;
	private float m_BlinkElapsed;
	private bool m_Paused;

	void Awake()
	{
		m_BaseScale = transform.localScale;
		m_CirclePosition = transform.localPosition;
		if (touchParticle == null)
		{
			touchParticle = GetComponentInChildren<ParticleSystem>();
		}
	}

	private exSprite Sprite
	{
		get
		{
			if (m_Sprite == null)
			{
				m_Sprite = GetComponent<exSprite>();
			}
			return m_Sprite;
		}
	}

	public Color color
	{
		get { return m_Color; }
		set
		{
			m_Color = value;
			if (Sprite != null)
			{
				Sprite.color = value;
			}
		}
	}

	/// <summary>
	/// 初期化: id 5 is the item; the sprite of that name is taken from the sprite's atlas when it
	/// has one.
	/// </summary>
	public void Init(int id, string spriteName)
	{
		this.id = id;
		isItem = (id == 5);
		exSprite sprite = Sprite;
		if (sprite != null && sprite.atlas != null)
		{
			int index = sprite.atlas.GetIndexByName(spriteName);
			if (index != -1)
			{
				sprite.SetSprite(sprite.atlas, index, true);
			}
		}
		color = Color.white;
	}

	/// <summary>
	/// サークル上の位置 (Circleのローカル座標); a moving ball heads there and takes it when its move
	/// ends.
	/// </summary>
	public void UpdatePosition(Vector3 localPosition)
	{
		m_CirclePosition = localPosition;
		if (m_Move == MOVE.NONE)
		{
			transform.localPosition = localPosition + ShakeOffset();
		}
	}

	public void PlayGrowingAnimation()
	{
		growing = true;
		m_GrowElapsed = 0.0f;
		transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// from: world position the ball flies from (the shot position); adding stays set until the
	/// ball is at its place on the ring.
	/// </summary>
	public void PlayAddingAnimation(Vector3 from)
	{
		transform.position = from;
		StartMove(MOVE.ADD, transform.localPosition, addingTime);
		adding = true;
	}

	/// <summary>
	/// to: where the swapped partner was; the ball moves from where it is to its new place on the
	/// ring (which Reposition sets right after the swap, to that spot).
	/// </summary>
	public void PlaySwapAnimation(Vector3 to)
	{
		StartMove(MOVE.SWAP, transform.localPosition, swapTime);
	}

	/// <summary>
	/// The item flies in an arc from one world position to another; adding stays set until it
	/// lands.
	/// </summary>
	public void PlayItemShootAnimation(Vector3 from, Vector3 to)
	{
		StartMove(MOVE.ITEM, from, itemShootTime);
		m_MovePath[1] = Vector3.Lerp(from, to, 0.5f) + Vector3.up * 100.0f;
		m_MovePath[2] = to;
		transform.position = from;
		adding = true;
	}

	/// <summary>
	/// 消える演出: shrinks to nothing over removingTime, then clears removing (Circle then takes
	/// the ball out and destroys it).
	/// </summary>
	public void UpdateRemovingAnimation(float deltaTime)
	{
		growing = false;
		m_RemoveElapsed += deltaTime;
		float t = Mathf.Clamp01(m_RemoveElapsed / removingTime);
		transform.localScale = m_BaseScale * (1.0f - t);
		if (t >= 1.0f)
		{
			m_RemoveElapsed = 0.0f;
			removing = false;
		}
	}

	/// <summary>
	/// バースト: flies out from the ring's centre while shrinking, then destroys itself.
	/// </summary>
	public void BurstAndDestroy()
	{
		Vector3 direction = transform.localPosition;
		direction.z = 0.0f;
		if (direction.sqrMagnitude < 0.0001f)
		{
			direction = Vector3.up;
		}
		StartMove(MOVE.BURST, transform.localPosition, burstTime);
		m_MovePath[2] = transform.localPosition + direction.normalized * 300.0f;
		removeBlink = false;
		shaking = false;
	}

	public void Pause()
	{
		m_Paused = true;
	}

	public void Resume()
	{
		m_Paused = false;
	}

	private void StartMove(MOVE move, Vector3 from, float time)
	{
		m_Move = move;
		m_MovePath[0] = from;
		m_MoveTime = time;
		m_MoveElapsed = 0.0f;
	}

	private Vector3 ShakeOffset()
	{
		if (!shaking)
		{
			return Vector3.zero;
		}
		return new Vector3(Random.Range(-shakeWidth, shakeWidth), Random.Range(-shakeWidth, shakeWidth), 0.0f);
	}

	void Update()
	{
		if (m_Paused)
		{
			return;
		}
		float deltaTime = Time.deltaTime;

		// 成長
		if (growing && !removing)
		{
			m_GrowElapsed += deltaTime;
			float t = Mathf.Clamp01(m_GrowElapsed / growingTime);
			transform.localScale = m_BaseScale * t;
			if (t >= 1.0f)
			{
				growing = false;
			}
		}

		// 移動
		if (m_Move != MOVE.NONE)
		{
			m_MoveElapsed += deltaTime;
			float t = Mathf.Clamp01(m_MoveElapsed / m_MoveTime);
			switch (m_Move)
			{
			case MOVE.ADD:
			case MOVE.SWAP:
				transform.localPosition = Vector3.Lerp(m_MovePath[0], m_CirclePosition, t);
				break;
			case MOVE.ITEM:
				transform.position = Common.Bezier(m_MovePath, t);
				break;
			case MOVE.BURST:
				transform.localPosition = Vector3.Lerp(m_MovePath[0], m_MovePath[2], t);
				transform.localScale = m_BaseScale * (1.0f - t);
				break;
			}
			if (t >= 1.0f)
			{
				MOVE move = m_Move;
				m_Move = MOVE.NONE;
				if (move == MOVE.BURST)
				{
					Destroy(gameObject);
					return;
				}
				if (move != MOVE.ITEM)
				{
					transform.localPosition = m_CirclePosition;
				}
				adding = false;
			}
		}
		else if (shaking)
		{
			transform.localPosition = m_CirclePosition + ShakeOffset();
		}

		// 点滅
		if (Sprite != null)
		{
			if (removeBlink)
			{
				m_BlinkElapsed += deltaTime;
				Color c = m_Color;
				c.a *= 0.4f + 0.6f * Mathf.PingPong(m_BlinkElapsed * 4.0f, 1.0f);
				Sprite.color = c;
			}
			else if (m_BlinkElapsed > 0.0f)
			{
				m_BlinkElapsed = 0.0f;
				Sprite.color = m_Color;
			}
		}
	}
}
