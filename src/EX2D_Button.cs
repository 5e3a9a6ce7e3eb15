/*
 * Button component that forwards presses to a controller object. The controller's OnButtonPressed
 * and OnButtonTouched are bound as delegates when MethodToInvoke is empty; otherwise the named
 * method is sent with SendMessage. EX2D_GUIController.CheckTouch calls OnTouchBeganCallBack on
 * press and InvokeCallBack on a matching release. ButtonEnable gates every entry point.
 */
using UnityEngine;

public class EX2D_Button : MonoBehaviour 
{
		
	public GameObject CallBackClass = null;
	public string MethodToInvoke = null;
	private OnButtonPressedDelegate MethodDelegate = null;
	private OnButtonTouchedDelegate OnTouchedDelegate = null;

	
	public Object	PayloadObject;
	public string AliasName = null;
		
	public bool UseClickSound = false;
	public string ClickSoundName =  null;
	
	public bool ButtonEnable = true;

	public int id ;

	
	void Start () {
		if (CallBackClass != null)
		{
			// Binding happens only when the name is exactly empty. A null MethodToInvoke binds no
			// delegate, and it also fails the SendMessage test below, so such a button triggers
			// nothing.
			if (MethodToInvoke == string.Empty ) {
				MethodDelegate = new OnButtonPressedDelegate ( CallBackClass.GetComponent<EX2D_GUIController>().OnButtonPressed );
				OnTouchedDelegate = new OnButtonTouchedDelegate( CallBackClass.GetComponent<EX2D_GUIController>().OnButtonTouched ) ;
			}
		}
	}
	
	
	void Update () {
		
	}

	public void InvokeCallBack () {
		if(!ButtonEnable){
			return;
		}

		// An empty sound name skips the sound on click.
		if(UseClickSound && ClickSoundName != string.Empty)
		    App.Sound.PlaySE(ClickSoundName);
		
		
		// A bound delegate takes precedence. Otherwise a non-empty method name is sent to
		// CallBackClass with this button as the argument, and a receiver without that method is
		// ignored.
		if (MethodDelegate != null && (MethodToInvoke == string.Empty || MethodToInvoke == null )) {
			MethodDelegate.Invoke(this);
		}
		else if (CallBackClass != null && MethodToInvoke != null && MethodToInvoke != string.Empty ) {
			CallBackClass.SendMessage( MethodToInvoke, this, SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	public void OnTouchBeganCallBack () {
		if(!ButtonEnable)
			return;
		
		if(UseClickSound)
			App.Sound.PlaySE(ClickSoundName);
		
		
		if ( OnTouchedDelegate != null ) {
			OnTouchedDelegate.Invoke ( this ) ;
		}
	}
	/// <summary>
	/// This uses the same touched delegate as the began callback; the controller's CheckTouch only
	/// calls the began variant.
	/// </summary>
	public void OnTouchMoveCallBack () {
		if(!ButtonEnable)
			return;
		
		if(UseClickSound)
			App.Sound.PlaySE(ClickSoundName);
		
		
		if ( OnTouchedDelegate != null ) {
			OnTouchedDelegate.Invoke ( this ) ;
		}
	}
	
}
