using System.Collections.Generic;

/// <summary>
/// Contents of the shop's packages: one row per item, grouped by the package's shop id.
/// </summary>
public class SACSVShopPackage : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> shopID;
		public GCryptValue<NetBase.E_ITEM> itemType;
		public GCryptValue<int> itemID;
		public GCryptValue<int> amount;
	};

	private Dictionary<int, List<S_Data>> m_hashList;

	public Dictionary<int, List<S_Data>> hashList
	{
		get { return m_hashList; }
	}

	public SACSVShopPackage()
	{
		m_hashList = new Dictionary<int, List<S_Data>>();

		SetCallback(OnCallback);
	}

	~SACSVShopPackage()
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

		data.shopID.value = GetItem_Int(hashValue, "shop_id");
		data.itemType.value = GetItem_Enum<NetBase.E_ITEM>(hashValue, "item_type");
		data.itemID.value = GetItem_Int(hashValue, "item_id");
		data.amount.value = GetItem_Int(hashValue, "amount");

		List<S_Data> listData;
		if (!m_hashList.TryGetValue(data.shopID.value, out listData))
		{
			listData = new List<S_Data>();
			m_hashList.Add(data.shopID.value, listData);
		}
		listData.Add(data);
	}

	/// <summary>
	/// The package's items in table order, or null for a shop id with none.
	/// </summary>
	public List<S_Data> GetData(int shopID)
	{
		List<S_Data> listData;

		if (m_hashList.TryGetValue(shopID, out listData))
		{
			return listData;
		}
		return null;
	}
}
