using UnityEngine;
using System;

/// <summary>
/// 階級データ
/// </summary>
[Serializable]
public class ClassList : DataClassBase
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
		private string m_ClassName = string.Empty;

		/// <summary>
		/// 敬称
		/// </summary>
		[SerializeField]
		private string m_HonorName = string.Empty;

		/// <summary>
		/// 昇格に必要なスコア
		/// </summary>
		[SerializeField]
		private int m_Score;

		/// <summary>
		/// Both names start as empty strings rather than null, but the setters accept any value.
		/// </summary>
		public string ClassName	{ get { return m_ClassName; } set { m_ClassName = value; } }
		public string HonorName	{ get { return m_HonorName; } set { m_HonorName = value; } }
		/// <summary>
		/// Score a player must reach to be promoted out of this rank, per the field comment.
		/// </summary>
		public int Score { get { return m_Score; } set { m_Score = value; } }
	}
}
