/*
 * Base class for a touch-driven screen. It turns touch or mouse input into began, moved and ended
 * phases, raycasts against GUI colliders, and dispatches clicks to EX2D_Button callbacks that
 * belong to this object. Open and Close move the controller through the State values and toggle
 * ControllerEnabled, which gates input handling in Update. Subclasses hook in through the virtual
 * On* methods and the animation overrides. A hidden child button created in Start stands in for
 * the Escape key, so back presses arrive through OnButtonPressed like any other button.
 */
using UnityEngine;

/// <summary>
/// EX2Dコントローラー
/// </summary>
public class EX2D_GUIController : MonoBehaviour {

	public enum State {
		Idle,
		Opening,
		Opened,
		Closing,
		Closed,
	}

	public				Camera				GUICamera;
	public				LayerMask			GUILayerMask;		// The layers to check for button input (and in turn controls that have used this).
	public				bool				ControllerEnabled;	// By default stuff will be off.
	public				bool				BackKeyEnabled;		// The state of the back button.
	public				bool				CurrentFlag;
	
	
	/// <summary>
	/// The state starts as Closed. The base animation methods only set Opening or Closing, so a
	/// transition ends only when OnOpened or OnClosed is called.
	/// </summary>
	private				State				currentState = State.Closed;
						/// <summary>
						/// This is created in Start, and OnEscape depends on it existing.
						/// </summary>
						GameObject			dummyBackKeyButton;
	
	protected 			Object				payloadObject;
	
	public	Vector3				aInputPosition;
	protected Vector3			mBeginInputPosition;
	protected Vector3			mPrevInputPosition ;
	protected string			mBeginInputButton = null;
	
	protected EX2D_Button		mPressedButton;
	/// <summary>
	/// Applied multiplicatively on press, so a button at scale 2 becomes 2.1. On release the scale
	/// is set to (1,1,1) instead of being divided back.
	/// </summary>
	private static Vector3		mPressedScale		= new Vector3(1.05f, 1.05f, 1f);
	
	
	public State GetState () {
		return currentState;
	}
	
	
	/// <summary>
	/// 動作中か?
	/// </summary>
	protected bool IsMoving(){
		return currentState == State.Opening || currentState == State.Closing ;
	}
	
	private void Awake(){
		// Initialize runs in Awake, which comes before Start and before the back-key button
		// exists.
		Initialize();
	}
	
	private void Start () {
		dummyBackKeyButton			= new GameObject ( "ButtonBack" );
		EX2D_Button script			= dummyBackKeyButton.AddComponent <EX2D_Button>();
		script.CallBackClass		= gameObject;
		// CallBackClass is this object, so the button's delegate path targets this controller's
		// OnButtonPressed.
		dummyBackKeyButton.transform.parent = gameObject.transform;
	}

	private void Update () {
		// OnUpdateMain runs every frame. Touch handling and OnUpdateSub run only while
		// ControllerEnabled is true.
		OnUpdateMain();
		if(!ControllerEnabled) {
			return;
		}
		CheckTouch();
		OnUpdateSub();
	}
	
	/// <summary>
	/// タッチチェック
	/// </summary>
	protected void CheckTouch() {
		// Check to see if any of our layer is pressed (Once did button did for the loop and reuse the hit).

		TouchPhase	inputPhase = TouchPhase.Stationary;

		RaycastHit hit;
		// A real touch takes precedence over the mouse, and only the first touch is read.
		if ( Input.touchCount > 0 ) {
			aInputPosition = Input.GetTouch( 0 ).position;
			inputPhase = Input.GetTouch( 0 ).phase;
		} else {
			//no touch
			if ( Input.GetMouseButtonDown ( 0 ) ) {
				//pressed
				inputPhase = TouchPhase.Began ;
				// The press position seeds mPrevInputPosition, which the Moved test compares
				// against. That field is updated again on each Moved frame.
				mPrevInputPosition = Input.mousePosition ;
			}

			// 動く
			if(Input.GetMouseButton( 0 ) && mPrevInputPosition != Input.mousePosition )
			{
				// The button is held and the cursor differs from the last recorded point. A
				// release in the same frame overrides this with Ended, and Ended also overrides
				// Began.
				inputPhase = TouchPhase.Moved ;
			}

			// 離れた
			if ( Input.GetMouseButtonUp ( 0 ) ) {
				//released
				inputPhase = TouchPhase.Ended ;
			}
			aInputPosition = Input.mousePosition;
		}

		// On press, the hit button's name is recorded and the button is scaled up. Its touch
		// callback fires only when its CallBackClass has the same name as this object.
		if(inputPhase == TouchPhase.Began)
		{
			mBeginInputPosition = aInputPosition;
			// Reset on every press, so a release clicks only a button that was also hit at press
			// time.
			mBeginInputButton = string.Empty ;

			Ray	ray = GUICamera.ScreenPointToRay( aInputPosition );
			// The ray reaches 1000 units and hits only colliders on GUILayerMask.
			if( Physics.Raycast( ray , out hit , 1000f , GUILayerMask.value))
			{
				EX2D_Button touchedObject = hit.collider.gameObject.GetComponent<EX2D_Button>() ;
				if(touchedObject != null)
				{
					mBeginInputButton	= touchedObject.name ;
					mPressedButton = touchedObject;
					
					Vector3 localScale = mPressedButton.gameObject.transform.localScale;
					mPressedButton.gameObject.transform.localScale = new Vector3(localScale.x * mPressedScale.x, localScale.y * mPressedScale.y, localScale.z * mPressedScale.z);
					
					if(mPressedButton.CallBackClass != null && mPressedButton.CallBackClass.name == this.gameObject.name){
						mPressedButton.OnTouchBeganCallBack();
					}
				}
			}
			// Called whether or not a button was hit, and its return value is ignored.
			OnTouchBegan();
		}
		else if(inputPhase == TouchPhase.Moved )
		{
			mPrevInputPosition = aInputPosition;
			OnTouchMoved();
		}
		else if(inputPhase == TouchPhase.Ended || inputPhase == TouchPhase.Canceled)
		{
			// A subclass can veto the click by returning false from OnTouchEnded; a canceled touch
			// clicks nothing. The scale reset still happens either way.
			bool clickAllowed = OnTouchEnded ();
			if(clickAllowed && inputPhase == TouchPhase.Ended)
			{
				Ray	ray = GUICamera.ScreenPointToRay( aInputPosition );
				if ( Physics.Raycast( ray , out hit , 1000f , GUILayerMask.value) )
				{
					EX2D_Button pressButton = hit.collider.gameObject.GetComponent<EX2D_Button>() ;
					// A click requires four things: the release lands on a button whose name
					// matches the pressed one, no open or close transition is running, the
					// component is enabled, and the button belongs to this object by name. Names
					// are compared rather than references, so two buttons with the same name count
					// as one.
					if ( pressButton != null && pressButton.name == mBeginInputButton ) {
						if ( pressButton.CallBackClass != null && !IsMoving() && pressButton.enabled )  {
							if(pressButton.CallBackClass.name == this.gameObject.name){
								pressButton.InvokeCallBack();
							}
						}
					} 
				}
			}
			//scale back
			if(mPressedButton){
				// Reset to unit scale regardless of what the scale was before the press.
				mPressedButton.gameObject.transform.localScale = new Vector3(1,1,1);
			}
				mPressedButton = null;
		}

		// CheckTouch runs only while ControllerEnabled is true, so Escape is ignored otherwise.
		if(Input.GetKeyUp ( KeyCode.Escape ) ) {			
			OnEscape();
		}
	}
	
	void CheckTransition () {
		// Check to see if we are currently playing the transition sequence, and if so when it is finished
		switch ( currentState ) {
			case State.Opening:
				break;
			case State.Closing:
				break;
		}
	}
	
	// Method to open the GUI controller.
	public virtual void Open ( string animationName ) {
		
		gameObject.SetActive( true ) ;
					
		// Runs after activation and before any animation or OnOpened.
		AssignLocalizedStrings();
		
		// "None" opens instantly: the state becomes Opened, input is enabled and OnOpened runs.
		// Any other name goes to PlayOpenAnimation and leaves ControllerEnabled unchanged.
		if ( animationName.Equals ( "None" ) ) {
			currentState = State.Opened;
			ControllerEnabled = true;
			OnOpened();
		}
		else {
			PlayOpenAnimation( animationName );
		}
	}
	
	public virtual void Open ( string animationName , Object payload ) {
		// The payload belongs to the controller from here on; Close destroys it.
		payloadObject = payload;
		Open( animationName );
	}
	
	public virtual void Close ( string animationName ) {
		
		// The payload is destroyed on every close, animated or not.
		if ( payloadObject != null ) {
			Destroy ( payloadObject );
			payloadObject = null;
		}
		
		if ( animationName.Equals ( "None" ) ) {
			currentState = State.Closed;
			ControllerEnabled = false;
			OnClosed();
			gameObject.SetActive( false ) ;
		}
		else {
			// Input stops immediately, so no click can land while the close animation plays.
			ControllerEnabled = false;
			PlayCloseAnimation( animationName );
		}

	}
	
	protected virtual void AssignLocalizedStrings () {
		
	}
	
	protected virtual void PlayOpenAnimation ( string animationName ) {
		currentState = State.Opening;
	}
	
	protected virtual void PlayCloseAnimation ( string animationName ) {
		currentState = State.Closing;
	}
	
	public virtual void OnOpened () {
		currentState = State.Opened;
		ControllerEnabled = true;
	}
	
	public virtual void OnClosed () {
		currentState = State.Closed;
		ControllerEnabled = false;
		
		// A closed controller is inactive and gets no Update until Open activates it again.
		gameObject.SetActive( false ) ;
	}
	
	public virtual void OnButtonPressed ( EX2D_Button iButton ) {
	
	}
	
	// Called when initialized by the App
	public virtual void Initialize() {
	}
	
	// Update is called once per frame
	protected virtual	void OnUpdateMain() {
	}
	
	protected virtual	void OnUpdateSub() {
	}
	
	protected virtual bool OnTouchBegan() {
		return true;
	}
	protected virtual bool OnTouchMoved() {
		return true;
	}
	protected virtual bool OnTouchEnded() {
		return true;
	}
	
	public virtual void OnButtonTouched ( EX2D_Button iButton ) {
	}
	public virtual void OnEscape() {
		// A back press reaches OnButtonPressed only when input is enabled, the back key is
		// allowed, no transition is running and the state is Opened. Subclasses can tell it apart
		// by the name "ButtonBack".
		if(ControllerEnabled)
		if(BackKeyEnabled)
		if(!IsMoving())
		if(currentState == State.Opened)
		{
			OnButtonPressed( dummyBackKeyButton.GetComponent<EX2D_Button>() );
		}
	}
	
	public Camera GetCamera () {
		return GUICamera;
	}
}
