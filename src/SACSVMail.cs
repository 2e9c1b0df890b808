/*
 * Loads mail rows, each holding an id, title, body and duration, into a dictionary keyed by id
 * through the OnCallback registered with the GCSVParser base; GetData returns the record, or a
 * default one when the id is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVMail : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> title;
		public GCryptValue<string> body;
		public GCryptValue<float> duration;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVMail()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVMail()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data data = new S_Data();

		data.id.value = GetItem_Int(hashValue, "id");
		data.title.value = GetItem_Str(hashValue, "title");
		data.body.value = GetItem_Str(hashValue, "body");
		data.duration.value = GetItem_Float(hashValue, "duration");

		// A duplicate id makes Dictionary.Add throw ArgumentException.
		m_hashList.Add(data.id.value, data);
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		return new S_Data();
	}
}
