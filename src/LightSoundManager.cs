using UnityEngine;

/// <summary>
/// サウンド管理 (Common/LightSoundManager)
/// Plays the clips of m_Clips by name through a pool of SoundObject, updated every frame.
/// BGM_00 is the BGM kind; MAX_BGM_NUM is the SE kind (played once unless looping).
/// </summary>
public class LightSoundManager : MonoBehaviour
{
    public enum SOUND_KIND
    {
        BGM_00,
        MAX_BGM_NUM,
        NUM,
    }

    // クリップ一覧 (the clip name is its key)
    [SerializeField]
    private AudioClip[] m_Clips;

    // 種類ごとのAudioSourceプレハブ (index = SOUND_KIND: BGM_00, MAX_BGM_NUM)
    [SerializeField]
    private GameObject[] m_AudioSourcePrefabs;

    [SerializeField]
    private int m_PoolSize = 16;

    [SerializeField]
    private float m_Volume = 1.0f;

    private SoundObject[] m_Sounds;

    // 停止中 (fading out after a stop): no longer the playing sound of its kind
    private bool[] m_Stopping;

    // ------------------------------------------------------------------------

    void Awake()
    {
        m_Sounds = new SoundObject[m_PoolSize];
        m_Stopping = new bool[m_PoolSize];
        for (int i = 0; i < m_Sounds.Length; i++)
        {
            m_Sounds[i] = new SoundObject();
        }
    }

    void Update()
    {
        for (int i = 0; i < m_Sounds.Length; i++)
        {
            m_Sounds[i].Update();
        }
    }

    // ------------------------------------------------------------------------

    /// <summary>
    /// BGM再生. Cross-fades from the BGM of that kind if one plays (nothing when it is the same
    /// key), else starts the clip looping with a fade-in.
    /// </summary>
    public void FadeBGM(string key, float fadeTime, SOUND_KIND kind)
    {
        AudioClip clip = FindClip(key);
        if (clip == null)
        {
            return;
        }

        int playing = FindPlaying(kind);
        if (playing >= 0)
        {
            if (m_Sounds[playing].IsSoundName(key))
            {
                return;
            }
            m_Sounds[playing].Fade2BGM(key, clip, fadeTime, m_Volume, kind);
            return;
        }

        Play(kind, key, clip, fadeTime, true);
    }

    /// <summary>
    /// BGM停止 (an empty key stops every sound of the kind)
    /// </summary>
    public void StopBGM(string key, float fadeTime, SOUND_KIND kind)
    {
        Stop(key, fadeTime, kind);
    }

    /// <summary>
    /// SE再生. A handle of a sound still playing replaces that sound. Returns the new handle, or 0.
    /// </summary>
    public int PlaySE(string key, int handle = -1, float fadeTime = 0, bool loop = false)
    {
        AudioClip clip = FindClip(key);
        if (clip == null)
        {
            return 0;
        }

        if (handle > 0)
        {
            for (int i = 0; i < m_Sounds.Length; i++)
            {
                if (!m_Sounds[i].IsReady() && m_Sounds[i].GetHandle() == handle)
                {
                    m_Sounds[i].Release();
                }
            }
        }

        int index = Play(SOUND_KIND.MAX_BGM_NUM, key, clip, fadeTime, loop);
        return index >= 0 ? m_Sounds[index].GetHandle() : 0;
    }

    /// <summary>
    /// SE停止 (an empty key stops every SE)
    /// </summary>
    public void StopSE(string key, float fadeTime)
    {
        Stop(key, fadeTime, SOUND_KIND.MAX_BGM_NUM);
    }

    /// <summary>
    /// ピッチ設定 (every playing sound of the key)
    /// </summary>
    public void SetPitch(string key, float pitch)
    {
        if (FindClip(key) == null)
        {
            return;
        }
        for (int i = 0; i < m_Sounds.Length; i++)
        {
            if (m_Sounds[i].IsSoundName(key))
            {
                m_Sounds[i].SetPitch(pitch);
            }
        }
    }

    /// <summary>
    /// 種類のAudioSourceプレハブ (SoundObject.Init copies it)
    /// </summary>
    public GameObject GetAudioSource(SOUND_KIND kind)
    {
        int index = (int)kind;
        if (m_AudioSourcePrefabs == null || index < 0 || index >= m_AudioSourcePrefabs.Length)
        {
            return null;
        }
        return m_AudioSourcePrefabs[index];
    }

    // ------------------------------------------------------------------------

    private AudioClip FindClip(string key)
    {
        if (m_Clips != null)
        {
            foreach (AudioClip clip in m_Clips)
            {
                if (clip != null && clip.name == key)
                {
                    return clip;
                }
            }
        }
        Debug.LogWarning("LightSoundManager: no clip " + key);
        return null;
    }

    // The sound of the kind that plays and is not being stopped, or -1.
    private int FindPlaying(SOUND_KIND kind)
    {
        for (int i = 0; i < m_Sounds.Length; i++)
        {
            if (!m_Sounds[i].IsReady() && !m_Stopping[i] && m_Sounds[i].IsSoundKind(kind))
            {
                return i;
            }
        }
        return -1;
    }

    private int Play(SOUND_KIND kind, string key, AudioClip clip, float fadeTime, bool loop)
    {
        for (int i = 0; i < m_Sounds.Length; i++)
        {
            if (!m_Sounds[i].IsReady())
            {
                continue;
            }
            m_Stopping[i] = false;
            if (!m_Sounds[i].Init(GetAudioSource(kind)))
            {
                m_Sounds[i].Release();
                Debug.LogWarning("LightSoundManager: no AudioSource for " + kind);
                return -1;
            }
            m_Sounds[i].Play(kind, key, clip, fadeTime, m_Volume, loop);
            return i;
        }
        Debug.LogWarning("LightSoundManager: no free sound for " + key);
        return -1;
    }

    private void Stop(string key, float fadeTime, SOUND_KIND kind)
    {
        if (!string.IsNullOrEmpty(key) && FindClip(key) == null)
        {
            return;
        }
        for (int i = 0; i < m_Sounds.Length; i++)
        {
            if (m_Sounds[i].IsReady())
            {
                continue;
            }
            if (!string.IsNullOrEmpty(key) && !m_Sounds[i].IsSoundName(key))
            {
                continue;
            }
            if (m_Sounds[i].Stop(kind, fadeTime))
            {
                m_Stopping[i] = true;
            }
        }
    }
}
