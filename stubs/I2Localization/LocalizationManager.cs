// Stand-in for the I2 Localization kit: terms and their texts from the game's Resources/Localization.csv, in the chosen language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public class TermData
	{
		public string Term;
		public string Description;
		public string[] Languages;
	}

	/// <summary>One table of terms: CSV header `Key,Description,Language1,Language2...`, one term a line.</summary>
	public class LanguageSource
	{
		public List<string> mLanguages = new List<string>();
		public List<TermData> mTerms = new List<TermData>();
		Dictionary<string, TermData> dictionary = new Dictionary<string, TermData>();

		/// <summary>Raised when the texts come back from the online sheet; there is no network here, so never.</summary>
		public event Action<LanguageSource> Event_OnSourceUpdateFromGoogle;

		public static LanguageSource Load(string path)
		{
			LanguageSource source = new LanguageSource();
			string[] lines = File.ReadAllLines(path);
			List<string> header = SplitCsv(lines[0]);
			source.mLanguages.AddRange(header.GetRange(2, header.Count - 2));
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Length == 0) continue;
				List<string> fields = SplitCsv(lines[i]);
				TermData data = new TermData();
				data.Term = fields[0];
				data.Description = fields[1];
				data.Languages = fields.GetRange(2, fields.Count - 2).ToArray();
				source.mTerms.Add(data);
				source.dictionary[data.Term] = data;
			}
			return source;
		}

		static List<string> SplitCsv(string line)
		{
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted)
				{
					if (c != '"') field.Append(c);
					else if (i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = false;
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { fields.Add(field.ToString()); field.Clear(); }
				else field.Append(c);
			}
			fields.Add(field.ToString());
			return fields;
		}

		/// <summary>The term's text in the current language; "" for a term the file lacks.</summary>
		public string GetTermTranslation(string term)
		{
			TermData data;
			if (!dictionary.TryGetValue(term, out data)) return "";
			int index = mLanguages.IndexOf(LocalizationManager.CurrentLanguage);
			return data.Languages[index < 0 ? 0 : index];
		}

		/// <summary>Every term, in file order.</summary>
		public List<string> GetTermsList()
		{
			return mTerms.ConvertAll(t => t.Term);
		}

		public TermData GetTermData(string term)
		{
			TermData data;
			dictionary.TryGetValue(term, out data);
			return data;
		}
	}

	public static class LocalizationManager
	{
		static List<LanguageSource> sources;

		/// <summary>[0] is the game's own source, read from the file on first use.</summary>
		public static List<LanguageSource> Sources
		{
			get
			{
				if (sources == null)
				{
					sources = new List<LanguageSource>();
					sources.Add(LanguageSource.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv")));
				}
				return sources;
			}
		}

		/// <summary>The chosen language, kept in the saved data as the kit does; the first language until one is chosen.</summary>
		public static string CurrentLanguage
		{
			get { return PlayerPrefs.GetString("I2 Language", Sources[0].mLanguages[0]); }
			set { PlayerPrefs.SetString("I2 Language", value); }
		}

		public static List<string> GetAllLanguages()
		{
			return new List<string>(Sources[0].mLanguages);
		}
	}
}
