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

	void OnEnable()
	{
		AppStateGame		gameState	= this.GameState;

		if (gameState != null)
		{
			// Registration is skipped outside the game state, but OnEnableCustom still runs.
			RegisterEvents(gameState);
		}

		OnEnableCustom();
	}

	void OnDisable()
	{
		AppStateGame		gameState	= this.GameState;

		if (gameState != null)
		{
			// Unregisters from whatever game state is current at disable time.
			UnregisterEvents(gameState);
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
