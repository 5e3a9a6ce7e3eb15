using UnityEngine;
using System.Collections;

/// <summary>
/// Ready / Go 表示
/// Shows "Ready" for readyTime, then "Go" for goTime, calling onDisplayReady, onDisplayGo and
/// onComplete as each starts and when all ends.
/// </summary>
public class ReadyGoPopup : Singleton<ReadyGoPopup>
{
	public System.Action onDisplayReady;
	public System.Action onDisplayGo;
	public System.Action onComplete;

	[SerializeField]
	private GameObject readyObject;
	[SerializeField]
	private GameObject goObject;
	[SerializeField]
	private float readyTime = 0.5f;
	[SerializeField]
	private float goTime = 0.5f;

	/// <summary>
	/// 再生 (a play still running is dropped)
	/// </summary>
	public void Play()
	{
		gameObject.SetActive( true );
		StopAllCoroutines();
		StartCoroutine( IE_Play() );
	}

	private IEnumerator IE_Play()
	{
		SetVisible( readyObject, true );
		SetVisible( goObject, false );
		if ( onDisplayReady != null ) onDisplayReady();
		yield return new WaitForSeconds( readyTime );

		SetVisible( readyObject, false );
		SetVisible( goObject, true );
		if ( onDisplayGo != null ) onDisplayGo();
		yield return new WaitForSeconds( goTime );

		SetVisible( goObject, false );
		if ( onComplete != null ) onComplete();
	}

	private void SetVisible( GameObject obj, bool visible )
	{
		if ( obj != null )
		{
			obj.SetActive( visible );
		}
	}
}
