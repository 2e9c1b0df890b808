// Stand-in for the game's servers: the design tables the server side reads (ids, box times and
// rewards, shop rows, settings), from the same CSV files the client loads from Resources/CSV.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GameServerStandIn
{
	public class GameData
	{
		private readonly Dictionary<string, List<Dictionary<string, string>>> m_tables = new Dictionary<string, List<Dictionary<string, string>>>();
		private readonly string m_csvFolder;

		public GameData(string resourcesFolder)
		{
			m_csvFolder = null != resourcesFolder ? Path.Combine(resourcesFolder, "CSV") : null;
		}

		/// <summary>
		/// The Resources folder: GAME_RESOURCES, else the nearest Resources/CSV above the program.
		/// </summary>
		public static string FindResources()
		{
			string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
			if (!string.IsNullOrEmpty(env))
				return env;
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); null != dir; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, "Resources");
				if (Directory.Exists(Path.Combine(path, "CSV")))
					return path;
			}
			return null;
		}

		public List<Dictionary<string, string>> Table(string name)
		{
			List<Dictionary<string, string>> rows;
			if (m_tables.TryGetValue(name, out rows))
				return rows;
			rows = new List<Dictionary<string, string>>();
			string file = null != m_csvFolder ? Path.Combine(m_csvFolder, name + ".csv") : null;
			if (null != file && File.Exists(file))
			{
				List<List<string>> records = Parse(File.ReadAllText(file));
				for (int r = 1; r < records.Count; ++r)
				{
					if (1 == records[r].Count && 0 == records[r][0].Trim().Length)
						continue;
					Dictionary<string, string> row = new Dictionary<string, string>();
					for (int c = 0; c < records[0].Count; ++c)
						row[records[0][c].Trim()] = c < records[r].Count ? records[r][c].Trim() : string.Empty;
					rows.Add(row);
				}
			}
			m_tables[name] = rows;
			return rows;
		}

		public static float Num(Dictionary<string, string> row, string column, float defaultValue = 0f)
		{
			string cell;
			float value;
			if (null != row && row.TryGetValue(column, out cell) && float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return value;
			return defaultValue;
		}

		public Dictionary<string, string> Find(string table, string column, int value)
		{
			foreach (Dictionary<string, string> row in Table(table))
				if ((int)Num(row, column, int.MinValue) == value)
					return row;
			return null;
		}

		public Dictionary<string, string> Find(string table, string column1, int value1, string column2, int value2)
		{
			foreach (Dictionary<string, string> row in Table(table))
				if ((int)Num(row, column1, int.MinValue) == value1 && (int)Num(row, column2, int.MinValue) == value2)
					return row;
			return null;
		}

		public List<int> Ids(string table, params int[] whenEmpty)
		{
			List<int> ids = new List<int>();
			foreach (Dictionary<string, string> row in Table(table))
				if (row.ContainsKey("id"))
					ids.Add((int)Num(row, "id"));
			return 0 < ids.Count ? ids : new List<int>(whenEmpty);
		}

		/// <summary>
		/// A value of the settings table (SACSVConfig): the row naming the setting, its "value" cell.
		/// </summary>
		public float Config(string name, float defaultValue)
		{
			foreach (Dictionary<string, string> row in Table("SACSVConfig"))
				foreach (string cell in row.Values)
					if (cell == name)
						return Num(row, "value", defaultValue);
			return defaultValue;
		}

		public int BoxOpenMinutes(int grade)
		{
			return (int)Num(Find("SACSVBoxInfo", "grade", grade), "open_time", 60 * grade);
		}

		/// <summary>
		/// The arena grade of a win-point score: the highest grade whose need_point it reaches.
		/// </summary>
		public int ArenaGrade(int winPoint)
		{
			int grade = 1, bestNeed = int.MinValue;
			foreach (Dictionary<string, string> row in Table("SACSVArenaGrade"))
			{
				int need = (int)Num(row, "need_point");
				if (need <= winPoint && need >= bestNeed)
				{
					bestNeed = need;
					grade = (int)Num(row, "arena_grade", 1);
				}
			}
			return grade;
		}

		/// <summary>
		/// The user level of an experience total (SACSVUserLevel total_exp), 1 without the table.
		/// </summary>
		public int UserLevel(long exp)
		{
			int level = 1;
			foreach (Dictionary<string, string> row in Table("SACSVUserLevel"))
				if (Num(row, "total_exp", float.MaxValue) <= exp)
					level = Math.Max(level, (int)Num(row, "level", 1));
			return level;
		}

		private static List<List<string>> Parse(string text)
		{
			List<List<string>> records = new List<List<string>>();
			List<string> record = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; ++i)
			{
				char c = text[i];
				if (quoted)
				{
					if ('"' == c && i + 1 < text.Length && '"' == text[i + 1]) { cell.Append('"'); ++i; }
					else if ('"' == c) quoted = false;
					else cell.Append(c);
				}
				else if ('"' == c) quoted = true;
				else if (',' == c) { record.Add(cell.ToString()); cell.Clear(); }
				else if ('\r' == c) { }
				else if ('\n' == c) { record.Add(cell.ToString()); cell.Clear(); records.Add(record); record = new List<string>(); }
				else cell.Append(c);
			}
			if (0 < cell.Length || 0 < record.Count) { record.Add(cell.ToString()); records.Add(record); }
			return records;
		}
	}
}
