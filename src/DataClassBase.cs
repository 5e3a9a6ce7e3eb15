using UnityEngine;
using System;

/// <summary>
/// データクラス基底 (ClassList, UnlockList)
/// </summary>
[Serializable]
public class DataClassBase : ScriptableObject
{
}
