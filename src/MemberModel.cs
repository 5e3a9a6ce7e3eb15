using System;

/// <summary>A member of a matching room, as the server lists it.</summary>
[Serializable]
public class MemberModel
{
	public string uid;
	public string name;
}
