using UnityEngine;

/// <summary>
/// Registered by ApplicationManager; entering and leaving do nothing.
/// </summary>
public class AppStateChangeCostume : State<ApplicationManager>
{
}
