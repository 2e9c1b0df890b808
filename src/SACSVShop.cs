using System.Collections.Generic;

/// <summary>
/// Shop goods keyed by id, each on one tab. Piece-tab rows stand for the daily piece slots in
/// their table order.
/// </summary>
public class SACSVShop : GCSVParser
{
	/// <summary>
	/// One above the index of the tab's grid in the shop UI.
	/// </summary>
	public enum E_TAB
	{
		Piece = 1,
		Package,
		Box,
		Gold,
		Cash,
		Total
	}

	public enum E_PRICE
	{
		Gold = 1,
		Cash,
		Total
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<E_TAB> tab;
		public GCryptValue<string> name;
		public GCryptValue<string> image;
		public GCryptValue<int> amount;
		public GCryptValue<E_PRICE> priceType;
		public GCryptValue<int> price;
		/// <summary>
		/// Store product id; a row with one is bought through the store instead of with gold or
		/// cash.
		/// </summary>
		public GCryptValue<string> product;
		public GCryptValue<NetBase.E_ITEM> itemType;
		public GCryptValue<int> itemValue;
	};

	private Dictionary<int, S_Data> m_hashList;
	private Dictionary<E_TAB, List<int>> m_hashTab;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVShop()
	{
		m_hashList = new Dictionary<int, S_Data>();
		m_hashTab = new Dictionary<E_TAB, List<int>>();

		SetCallback(OnCallback);
	}

	~SACSVShop()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
		m_hashTab.Clear();
	}

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data data = new S_Data();

		data.id.value = GetItem_Int(hashValue, "id");
		data.tab.value = GetItem_Enum<E_TAB>(hashValue, "tab");
		data.name.value = GetItem_Str(hashValue, "name");
		data.image.value = GetItem_Str(hashValue, "image");
		data.amount.value = GetItem_Int(hashValue, "amount");
		data.priceType.value = GetItem_Enum<E_PRICE>(hashValue, "price_type");
		data.price.value = GetItem_Int(hashValue, "price");
		data.product.value = GetItem_Str(hashValue, "product");
		data.itemType.value = GetItem_Enum<NetBase.E_ITEM>(hashValue, "item_type");
		data.itemValue.value = GetItem_Int(hashValue, "item_value");

		m_hashList.Add(data.id.value, data);

		List<int> listID;
		if (!m_hashTab.TryGetValue(data.tab.value, out listID))
		{
			listID = new List<int>();
			m_hashTab.Add(data.tab.value, listID);
		}
		listID.Add(data.id.value);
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

	/// <summary>
	/// Ids on the tab in table order, or null when the tab has none.
	/// </summary>
	public List<int> GetDataTab(E_TAB tab)
	{
		List<int> listID;

		if (m_hashTab.TryGetValue(tab, out listID))
		{
			return listID;
		}
		return null;
	}

	/// <summary>
	/// The id of the piece slot's row, or 0 past the last piece row.
	/// </summary>
	public int GetPieceID(int slot)
	{
		List<int> listID = GetDataTab(E_TAB.Piece);

		if (null == listID || 0 > slot || listID.Count <= slot)
		{
			return 0;
		}
		return listID[slot];
	}
}
