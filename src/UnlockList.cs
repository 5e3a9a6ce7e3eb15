using UnityEngine;
using System;

/// <summary>
/// キャラデータ
/// </summary>
[Serializable]
public class UnlockList : DataClassBase
{
	/// <summary>
	/// 中身
	/// </summary>
	[SerializeField]
	private InnerClass[] m_Param;

	/// <summary>
	/// 中身へのアクセサ
	/// </summary>
	public InnerClass[] Param { get { return m_Param; } }

    /// <summary>
    /// 中身
    /// </summary>
    [Serializable]
	public class InnerClass
	{
		/// <summary>
		/// 名前
		/// </summary>
		[SerializeField]
		private string m_Name = string.Empty;

		/// <summary>
		/// 倒した数
		/// </summary>
		[SerializeField]
		private int m_UnlockCount;

		/// <summary>
		/// 画像の名前
		/// </summary>
		[SerializeField]
		private string m_TextureName;

		/// <summary>
		/// サムネ
		/// </summary>
		[SerializeField]
		private string m_Thumbnail;

		/// <summary>
		/// Only Name starts as an empty string; TextureName and Thumbnail have no initializer, so
		/// they are null on an instance built in code until set.
		/// </summary>
		public string Name { get { return m_Name; } set { m_Name = value; } }
		/// <summary>
		/// Number defeated that unlocks this entry, per the field comment.
		/// </summary>
		public int UnlockCount { get { return m_UnlockCount; } set { m_UnlockCount = value; } }
		public string TextureName { get { return m_TextureName; } set { m_TextureName = value; } }
		public string Thumbnail { get { return m_Thumbnail; } set { m_Thumbnail = value; } }
	}
}
