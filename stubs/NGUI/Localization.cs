// Stand-in for NGUI's Localization and UILocalize: the key table read from Resources (NGUI's CSV form: KEY, then one column per language), from a settable folder as the game's modified copy has.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> s_table;
	static string[] s_languages = new string[0];
	static string s_language;
	static string s_path = "";

	/// <summary> The folder under Resources holding Localization.csv ("" for Resources itself); setting it reloads the table. </summary>
	public static string path
	{
		get { return s_path; }
		set { s_path = value ?? ""; s_table = null; }
	}

	/// <summary> The language texts answer in; kept in PlayerPrefs "Language", and setting it re-localizes what is shown. </summary>
	public static string language
	{
		get
		{
			if (s_language == null)
			{
				Load();
				s_language = PlayerPrefs.GetString("Language", s_languages.Length > 0 ? s_languages[0] : "English");
			}
			return s_language;
		}
		set
		{
			if (s_language == value) return;
			s_language = value;
			PlayerPrefs.SetString("Language", value);
			Engine.SendToAll("OnLocalize", null);
		}
	}

	/// <summary> The key's text in the current language, or the key itself where the table has none. </summary>
	public static string Get(string key)
	{
		string text;
		return TryGet(key, out text) ? text : key;
	}

	static bool TryGet(string key, out string text)
	{
		text = null;
		if (string.IsNullOrEmpty(key)) return false;
		Load();
		string[] values;
		int i = System.Array.IndexOf(s_languages, language);
		if (i < 0 || !s_table.TryGetValue(key, out values) || i >= values.Length || values[i].Length == 0) return false;
		text = values[i];
		return true;
	}

	static void Load()
	{
		if (s_table != null) return;
		s_table = new Dictionary<string, string[]>();
		s_languages = new string[0];
		TextAsset asset = Resources.Load<TextAsset>(s_path.Length > 0 ? s_path.TrimEnd('/') + "/Localization" : "Localization");
		if (asset == null && s_path.Length > 0) asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return;
		List<List<string>> rows = ParseCsv(asset.text);
		if (rows.Count == 0) return;
		s_languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || row[0].Length == 0) continue;
			s_table[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
		}
	}

	// cells split by commas, rows by line ends; a quoted cell may hold commas, line ends and "" for a quote
	static List<List<string>> ParseCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var cell = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
				else if (c == '"') quoted = false;
				else cell.Append(c);
				continue;
			}
			if (c == '"' && cell.Length == 0) { quoted = true; any = true; }
			else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); any = true; }
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
				row = new List<string>();
				cell.Clear();
				any = false;
			}
			else { cell.Append(c); any = true; }
		}
		if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
		for (int r = 0; r < rows.Count; r++)
			if (rows[r].Count > 0 && rows[r][0].Length > 0 && rows[r][0][0] == '\uFEFF') rows[r][0] = rows[r][0].Substring(1);
		return rows;
	}
}

/// <summary> Sets its label's text from its key in the current language. </summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	bool m_started;

	/// <summary> Puts text on the label directly. </summary>
	public string value
	{
		set
		{
			UILabel l = GetComponent<UILabel>();
			if (l != null) l.text = value;
		}
	}

	/// <summary> The modified copy's: a new key, shown right away. </summary>
	public string setKey
	{
		set
		{
			key = value;
			Apply();
		}
	}

	void OnEnable() { if (m_started) OnLocalize(); }
	void Start()
	{
		m_started = true;
		OnLocalize();
	}

	void OnLocalize()
	{
		if (enabled) Apply();
	}

	void Apply()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel l = GetComponent<UILabel>();
			if (l != null) key = l.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
