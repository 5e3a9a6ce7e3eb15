using UnityEngine;

public abstract class AppStateGameEventReceiverBase : MonoBehaviour
{
	AppStateGame GameState
	{
		get
		{
			// Null unless the current app state is AppStateGame.
			return App.State != null ? App.State.CurrentState as AppStateGame : null;
		}
	}

	// The game state registered with; the state has often changed already when this is disabled.
	AppStateGame		registeredState;

	void OnEnable()
	{
		AppStateGame		gameState	= this.GameState;

		if (gameState != null)
		{
			// Registration is skipped outside the game state, but OnEnableCustom still runs.
			RegisterEvents(gameState);
			registeredState	= gameState;
		}

		OnEnableCustom();
	}

	void OnDisable()
	{
		AppStateGame		gameState	= registeredState;

		if (gameState != null)
		{
			// Unregisters from the game state it registered with, even once the state has changed.
			UnregisterEvents(gameState);
			registeredState	= null;
		}

		OnDisableCustom();
	}

	public virtual void OnEnableCustom()
	{
	}

	public virtual void OnDisableCustom()
	{
	}

	public abstract void RegisterEvents(AppStateGame gameState);
	public abstract void UnregisterEvents(AppStateGame gameState);
}
