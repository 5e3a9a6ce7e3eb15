/*
 * Shows a combo count as sprites from an atlas, moves it up and back, fades it out and plays
 * particles. The object destroys itself once both particle systems have stopped. Play fills in the
 * sprites and starts the coroutine; sprite indices are cached by name across all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComboCountText2 : MonoBehaviour {

    private const string comboDigitBase = "text_combo_num";
    private const string comboTextBase = "text_combo";

	[SerializeField]
	private exSprite comboSprite;
	[SerializeField]
	private exSprite comboCountSprite1;
	[SerializeField]
	private exSprite comboCountSprite10;

    [SerializeField]
    private ParticleSystem smallParticle;
    [SerializeField]
    private ParticleSystem largeParticle;

    private exAtlas comboAtlas;

    /// <summary>
    /// Shared across instances and keyed only by sprite name; names not found are not cached, so
    /// they are looked up again each time.
    /// </summary>
    public static Dictionary<string, int> AtlasIndex = new Dictionary<string, int>();
  
    private bool m_PlayerFlag = true;

    private void Awake() {
        comboAtlas = comboSprite.atlas;
    }

	public void Play(bool playerFlag, int combo, Vector3 spawnPositionScreen, System.Action<Vector3> onComplete = null) {
        m_PlayerFlag = playerFlag;

		// Non-player texts are drawn at half scale, with half-size particles.
		if (!m_PlayerFlag)
		{
			this.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			smallParticle.startSize = smallParticle.startSize / 2;
			largeParticle.startSize = largeParticle.startSize / 2;
		}
        //キッチリと3桁以上表示できるようにするとPSDなどの作成が面倒なので省略

        int ones = combo % 10;    // 1の位
        // Only the last two digits show. Example: combo 12 gives tens 1 and ones 2; combo 123
        // shows as 23.
        int tens = (combo / 10) % 10;   // 10の位

        if (tens > 0) {
            comboCountSprite10.gameObject.SetActive(true);
            SetSprite(comboCountSprite10, comboDigitBase + tens);
        } else {
            comboCountSprite10.gameObject.SetActive(false);
        }

        SetSprite(comboCountSprite1, comboDigitBase + ones);

        // Label variant depends only on the ones digit. Example: 12 uses "01", 13 uses "02", 17
        // uses "04".
        if (ones <= 2) {
            SetSprite(comboSprite, comboTextBase + "01");
        } else if (ones <= 4) {
            SetSprite(comboSprite, comboTextBase + "02");
        } else if (ones <= 6) {
            SetSprite(comboSprite, comboTextBase + "03");
        } else {
            SetSprite(comboSprite, comboTextBase + "04");
        }

        StartCoroutine(IE_PlayAnim(spawnPositionScreen, onComplete));
    }

    private IEnumerator IE_PlayAnim(Vector3 spawnPositionScreen, System.Action<Vector3> onComplete) {
        var seq = 0;
        // The spawn point's screen position is turned into world space, then x is fixed and y
        // lifted, with half the offsets for non-player texts.
        Vector3 spawnPoint = Camera.main.ScreenToWorldPoint(spawnPositionScreen);
        if (m_PlayerFlag)
        {
            spawnPoint.x = 33.0f;
            spawnPoint.y += 25.0f;
        }
        else
        {
            spawnPoint.x = 16.5f;
            spawnPoint.y += 12.5f;
        }
        this.transform.position = new Vector3(spawnPoint.x, spawnPoint.y, -1.0f);

        var midPoint = this.transform.position + (Vector3.up * 40.0f);
        var endPoint = this.transform.position;
        // Rises 40 units in 0.15 s, then falls back over 0.3 s; the inner completion bumps seq to
        // end the wait below.
        iTween.MoveTo(gameObject, iTween.Hash("position", midPoint, "time", 0.15f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", (System.Action<Vector3>)(v1 => {
            iTween.MoveTo(gameObject, iTween.Hash("position", endPoint, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", (System.Action<Vector3>)(v2 => {
                seq++;
            })));
        })));

        while (seq < 1) {
            yield return new WaitForEndOfFrame();
        }

        // Fades all three sprites to transparent over 0.3 s while the particles start; the
        // coroutine does not wait for the fade.
        iTween.ValueTo(gameObject, iTween.Hash("from", Color.white, "to", new Color(1.0f, 1.0f, 1.0f, 0.0f), "time", 0.3f, "easetype", iTween.EaseType.easeInSine, "onupdate", (System.Action<Color>)(c => {
            comboSprite.color = c;
            comboCountSprite1.color = c;
            comboCountSprite10.color = c;
        }), "oncomplete", (System.Action<Color>)(c => {
        })));

        smallParticle.Play();
        largeParticle.Play();

        // The callback gets the text's final screen position right after the particles start.
        if (onComplete != null) {
            onComplete(Camera.main.WorldToScreenPoint(transform.position));
        }

        // Destroys the object only once both particle systems have stopped playing.
        while (smallParticle.isPlaying || largeParticle.isPlaying) {
            yield return null;
        }

        Destroy(gameObject);
    }

    public void SetSprite(exSprite sprite, string spriteName) {
        var index = GetSpriteIndex(spriteName);
        // When the name is not in the atlas, the sprite keeps what it showed before.
        if (index != -1) {
            sprite.SetSprite(comboAtlas, index, true);
        }
    }

    private int GetSpriteIndex(string spriteName) {
        var index = -1;
        if (AtlasIndex.ContainsKey(spriteName)) {
            index = AtlasIndex[spriteName];
        } else {
            index = comboAtlas.GetIndexByName(spriteName);
            if (index != -1) {
                AtlasIndex.Add(spriteName, index);
            }
        }
        return index;
    }
}
