using UnityEngine;

/// <summary>
/// ダイアログ
/// A message alone (ShowMessage) or with an OK button (ShowOK); OnOK closes it and calls back.
/// </summary>
public class UIDialog : UIScreen
{
    [SerializeField]
    private exSpriteFont m_Label;

    // OKボタン (ShowOK の時だけ表示)
    [SerializeField]
    private GameObject m_OKButton;

    private string m_Text = string.Empty;

    private System.Action m_OnOK = null;

    public string Text
    {
        get { return m_Text; }
    }

    public void ShowMessage(string text)
    {
        Show(text, null, false);
    }

    public void ShowOK(string text, System.Action onOk)
    {
        Show(text, onOk, true);
    }

    /// <summary>
    /// OKボタン (EX2D_Button の MethodToInvoke からも呼ばれる)
    /// </summary>
    public void OnOK()
    {
        System.Action onOk = m_OnOK;
        m_OnOK = null;
        Close();
        if (onOk != null)
        {
            onOk();
        }
    }

    public override void Close()
    {
        m_OnOK = null;
        base.Close();
    }

    private void Show(string text, System.Action onOk, bool withOK)
    {
        m_Text = text;
        m_OnOK = onOk;
        if (m_Label != null)
        {
            m_Label.text = text;
        }
        if (m_OKButton != null)
        {
            m_OKButton.SetActive(withOK);
        }
        Open();
    }
}
