// Stand-in for NGUI: Localization, string tables loaded from a CSV (a KEY column, then one column per language).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	// Language name -> (key -> text); languages in the order their columns were first read.
	private static Dictionary<string, Dictionary<string, string>> mTables = new Dictionary<string, Dictionary<string, string>>();
	private static List<string> mLanguages = new List<string>();
	private static string mLanguage;

	/// <summary>
	/// The language Get reads; until one is set, the first language column loaded.
	/// </summary>
	public static string language
	{
		get
		{
			if (mLanguage != null)
			{
				return mLanguage;
			}
			return mLanguages.Count > 0 ? mLanguages[0] : string.Empty;
		}
		set { mLanguage = value; }
	}

	/// <summary>
	/// Reads a CSV whose header row names a KEY column and one column per language. Fields may
	/// be quoted (commas, line breaks and doubled quotes inside), and a written \n becomes a line
	/// break, as NGUI does. Without merge the loaded tables are replaced; with it, keys are added
	/// or overwritten. False when the asset is missing or has no KEY column.
	/// </summary>
	public static bool LoadCSV(TextAsset asset, bool merge = false)
	{
		if (asset == null || asset.text == null)
		{
			return false;
		}
		List<List<string>> rows = ParseCSV(asset.text);
		if (rows.Count == 0)
		{
			return false;
		}
		List<string> header = rows[0];
		int keyColumn = -1;
		for (int i = 0; i < header.Count; ++i)
		{
			if (header[i].Trim().ToUpperInvariant() == "KEY")
			{
				keyColumn = i;
				break;
			}
		}
		if (keyColumn < 0)
		{
			return false;
		}

		if (!merge)
		{
			mTables.Clear();
			mLanguages.Clear();
		}

		for (int col = 0; col < header.Count; ++col)
		{
			string languageName = header[col].Trim();
			if (col == keyColumn || languageName.Length == 0)
			{
				continue;
			}
			Dictionary<string, string> table;
			if (!mTables.TryGetValue(languageName, out table))
			{
				table = new Dictionary<string, string>();
				mTables.Add(languageName, table);
				mLanguages.Add(languageName);
			}
			for (int r = 1; r < rows.Count; ++r)
			{
				List<string> row = rows[r];
				if (keyColumn >= row.Count || col >= row.Count)
				{
					continue;
				}
				string key = row[keyColumn].Trim();
				string text = row[col];
				if (key.Length > 0 && text.Length > 0)
				{
					table[key] = text.Replace("\\n", "\n");
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The key's text in the current language, else in the first language loaded, else the key itself.
	/// </summary>
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return key;
		}
		string text;
		Dictionary<string, string> table;
		if (mTables.TryGetValue(language, out table) && table.TryGetValue(key, out text))
		{
			return text;
		}
		if (mLanguages.Count > 0 && mTables[mLanguages[0]].TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	private static List<List<string>> ParseCSV(string csv)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool inQuotes = false;
		bool rowHasContent = false;

		int start = (csv.Length > 0 && csv[0] == '\uFEFF') ? 1 : 0;
		for (int i = start; i < csv.Length; ++i)
		{
			char c = csv[i];
			if (inQuotes)
			{
				if (c == '"')
				{
					if (i + 1 < csv.Length && csv[i + 1] == '"')
					{
						field.Append('"');
						++i;
					}
					else
					{
						inQuotes = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				inQuotes = true;
				rowHasContent = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
				rowHasContent = true;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
				{
					++i;
				}
				if (rowHasContent || field.Length > 0)
				{
					row.Add(field.ToString());
					rows.Add(row);
				}
				row = new List<string>();
				field.Length = 0;
				rowHasContent = false;
			}
			else
			{
				field.Append(c);
			}
		}
		if (rowHasContent || field.Length > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}
}
