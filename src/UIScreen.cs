using UnityEngine;

/// <summary>
/// 画面の基底. A screen is shown while its object is active.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    public bool IsOpen
    {
        get { return gameObject.activeSelf; }
    }
}
