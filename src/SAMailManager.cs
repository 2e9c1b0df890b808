/*
 * Holds the player's mail in memory, keyed by a string index, with each entry's fields stored in
 * GCryptValue wrappers. Add ignores an index already present, so the first entry for an index
 * wins. Remove drops one entry and Destroy drops all of them.
 */
using System;
using System.Collections.Generic;

public	class	SAMailManager : GSingletonMono<SAMailManager>
{
	#region Classes
	//==================================================================================================================
	public	class	S_Data
	{
		/// <summary>
		/// Each field is read and written only through its matching property below.
		/// </summary>
		GCryptValue<string>				m_cvIndex;
		GCryptValue<int>				m_cvID;
		GCryptValue<NetBase.E_ITEM>		m_cvType;
		GCryptValue<int>				m_cvArenaGrade;
		GCryptValue<int>				m_cvBoxGrade;
		GCryptValue<int>				m_cvItemID;
		GCryptValue<int>				m_cvAmount;
		GCryptValue<System.DateTime>	m_cvDestroyTime;
		
		//--------------------------------------------------------------------------------------------------------------
		public	string				index				{get{return m_cvIndex.value;} set{m_cvIndex.value = value;}}
		public	int					id					{get{return m_cvID.value;} set{m_cvID.value = value;}}
		public	NetBase.E_ITEM		type				{get{return m_cvType.value;} set{m_cvType.value = value;}}
		public	int					arenaGrade			{get{return m_cvArenaGrade.value;} set{m_cvArenaGrade.value = value;}}
		public	int					boxGrade			{get{return m_cvBoxGrade.value;} set{m_cvBoxGrade.value = value;}}
		public	int					itemID				{get{return m_cvItemID.value;} set{m_cvItemID.value = value;}}
		public	int					amount				{get{return m_cvAmount.value;} set{m_cvAmount.value = value;}}
		public	System.DateTime		destroyTime			{get{return m_cvDestroyTime.value;} set{m_cvDestroyTime.value = value;}}
		//==============================================================================================================
	}
	//==================================================================================================================
	#endregion
	#region Fields (private)
		Dictionary<string, S_Data>		m_hashList						= new Dictionary<string, S_Data>();
	//========================================================================================
	#endregion
	#region Properties (get - public)
	public	Dictionary<string, S_Data>	hashList					{get{return m_hashList;}}
	public	int							count						{get{return m_hashList.Count;}}
	//========================================================================================
	#endregion
	#region Methods (public)
	//========================================================================================
	public	void	Destroy		()
	{
		m_hashList.Clear();
	}
	//------------------------------------------------------------------------------------------------------------------
	public	void	Add	(string index, int id, NetBase.E_ITEM type, int arenaGrade, int boxGrade, int itemID, int amount, DateTime destroyTime)
	{
		if(m_hashList.ContainsKey(index)) return;

		var mail = new S_Data();
		mail.index = index;
		mail.id = id;
		mail.type = type;
		mail.arenaGrade = arenaGrade;
		// The box grade is kept only for Box items; any other type stores 0 whatever was passed.
		mail.boxGrade = NetBase.E_ITEM.Box == type ? boxGrade : 0;
		mail.itemID = itemID;
		mail.amount = amount;
		mail.destroyTime = destroyTime;

		// The mail is added to the dictionary only after all its fields are set.
		m_hashList.Add(index, mail);
	}
	//------------------------------------------------------------------------------------------------------------------
	public	void	Remove	(string index)
	{
		// Removing an index that is not present does nothing.
		m_hashList.Remove(index);
	}
	//========================================================================================
	#endregion
}
