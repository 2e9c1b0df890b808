/*
 * Parse splits the text into records, takes the first as the header, builds one column-to-cell
 * dictionary per later record for the row callback, and calls the end callback after the last row.
 * SetCallback has to come before Parse for rows to be seen. The GetItem_ methods then read those
 * dictionaries in the callback, trimming each cell.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Base of every CSV table. The first record is the header (column names); every later record is
/// handed to the row callback as column name -> cell. A blank or missing cell reads as 0, false,
/// "" or the enum's 0.
/// </summary>
public class GCSVParser
{
	public delegate void FuncNode(Dictionary<string, string> hashValue);
	public delegate void FuncEnd();

	private FuncNode m_funcNode;
	private FuncEnd m_funcEnd;
	private bool m_isLoaded = false;

	public bool isLoaded { get { return m_isLoaded; } }

	public void SetCallback(FuncNode funcNode, FuncEnd funcEnd = null)
	{
		// Both callbacks are replaced, so leaving out funcEnd clears an earlier one.
		m_funcNode = funcNode;
		m_funcEnd = funcEnd;
	}

	public virtual void Release()
	{
		// Only the flag is cleared; a later Parse runs the callbacks again.
		m_isLoaded = false;
	}

	public void Parse(string text)
	{
		// Set before the empty check, so even empty text (as GCSVManager passes for a missing
		// asset) marks the table loaded.
		m_isLoaded = true;

		List<List<string>> records = _Split(text);
		// With no records, neither the row nor the end callback runs.
		if (0 == records.Count)
		{
			return;
		}

		List<string> header = records[0];
		for (int i = 0; i < header.Count; ++i)
		{
			header[i] = header[i].Trim();
		}

		for (int r = 1; r < records.Count; ++r)
		{
			List<string> record = records[r];
			// An empty line comes out as one empty cell and is skipped; a line of only commas is
			// not.
			if (1 == record.Count && string.IsNullOrEmpty(record[0].Trim()))
			{
				continue;
			}

			Dictionary<string, string> hashValue = new Dictionary<string, string>();
			for (int c = 0; c < header.Count; ++c)
			{
				// Columns with no name are dropped, and for a repeated name the leftmost column
				// wins.
				if (string.IsNullOrEmpty(header[c]) || hashValue.ContainsKey(header[c]))
				{
					continue;
				}
				// Missing trailing cells read as empty; cells past the header are ignored.
				hashValue.Add(header[c], c < record.Count ? record[c] : string.Empty);
			}

			if (null != m_funcNode)
			{
				m_funcNode(hashValue);
			}
		}

		if (null != m_funcEnd)
		{
			m_funcEnd();
		}
	}

	/// <summary>
	/// Records split on commas and line ends; a quoted cell may hold commas, line ends and "" for a
	/// quote.
	/// </summary>
	private static List<List<string>> _Split(string text)
	{
		List<List<string>> records = new List<List<string>>();
		List<string> record = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool isQuoted = false;
		// A leading byte order mark is skipped.
		int start = (0 < text.Length && '\uFEFF' == text[0]) ? 1 : 0;

		for (int i = start; i < text.Length; ++i)
		{
			char ch = text[i];
			if (isQuoted)
			{
				if ('"' != ch)
				{
					cell.Append(ch);
				}
				else if (i + 1 < text.Length && '"' == text[i + 1])
				{
					// Inside quotes a doubled quote is one literal quote: "a""b" gives a"b.
					cell.Append('"');
					++i;
				}
				else
				{
					isQuoted = false;
				}
			}
			else if ('"' == ch)
			{
				// Text after a closing quote joins the same cell: "ab"c gives abc.
				isQuoted = true;
			}
			else if (',' == ch)
			{
				record.Add(cell.ToString());
				cell.Length = 0;
			}
			else if ('\r' == ch || '\n' == ch)
			{
				// CR LF counts as one line end.
				if ('\r' == ch && i + 1 < text.Length && '\n' == text[i + 1])
				{
					++i;
				}
				record.Add(cell.ToString());
				cell.Length = 0;
				records.Add(record);
				record = new List<string>();
			}
			else
			{
				cell.Append(ch);
			}
		}

		// Keeps a last record with no line end after it; text ending in a line end adds nothing
		// here.
		if (0 < cell.Length || 0 < record.Count)
		{
			record.Add(cell.ToString());
			records.Add(record);
		}
		return records;
	}

	private static string _GetCell(Dictionary<string, string> hashValue, string key)
	{
		string value;
		if (null != hashValue && hashValue.TryGetValue(key, out value) && null != value)
		{
			return value.Trim();
		}
		return string.Empty;
	}

	public string GetItem_Str(Dictionary<string, string> hashValue, string key)
	{
		return _GetCell(hashValue, key);
	}

	public int GetItem_Int(Dictionary<string, string> hashValue, string key)
	{
		string value = _GetCell(hashValue, key);
		if (0 == value.Length)
		{
			return 0;
		}

		int result;
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		// A decimal cell is cut toward zero: "3.7" gives 3, "-2.5" gives -2.
		return (int)double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	public float GetItem_Float(Dictionary<string, string> hashValue, string key)
	{
		string value = _GetCell(hashValue, key);
		if (0 == value.Length)
		{
			return 0f;
		}
		// Invariant culture, so "1.5" reads the same on any device locale.
		return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	public bool GetItem_Bool(Dictionary<string, string> hashValue, string key)
	{
		string value = _GetCell(hashValue, key);
		if (0 == value.Length)
		{
			return false;
		}

		bool result;
		if (bool.TryParse(value, out result))
		{
			return result;
		}
		// Cells that are not true or false go through GetItem_Int: "1" is true, "0" false.
		return 0 != GetItem_Int(hashValue, key);
	}

	/// <summary>
	/// A cell holds the enum's number or its name.
	/// </summary>
	public T GetItem_Enum<T>(Dictionary<string, string> hashValue, string key) where T : struct
	{
		string value = _GetCell(hashValue, key);
		if (0 == value.Length)
		{
			return default(T);
		}
		// Names match ignoring case; an unknown name throws.
		return (T)Enum.Parse(typeof(T), value, true);
	}
}
