using UnityEngine;

/// <summary>
/// シングルトン基底
/// The last instance to awake is the one returned; when it is gone, one found in the scene is
/// used, else null.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance = null;

    public static T GetInstance()
    {
        // A destroyed instance compares equal to null, so a replacement is searched for.
        if (s_Instance == null)
        {
            s_Instance = FindObjectOfType(typeof(T)) as T;
        }
        return s_Instance;
    }

    void Awake()
    {
        s_Instance = this as T;
        Init();
    }

    /// <summary>
    /// 初期化 (Awakeから呼ばれる)
    /// </summary>
    protected virtual void Init()
    {
    }
}
