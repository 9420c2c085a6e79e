// Stand-in for Unity's PlayerPrefs: values live in the file "unity.prefs" in the working folder, so they last between runs.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		const string File = "unity.prefs";
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!System.IO.File.Exists(File)) return values;
				foreach (var line in System.IO.File.ReadAllLines(File))
				{
					var p = line.Split('\t');
					if (p.Length != 3) continue;
					string k = Unescape(p[1]), v = Unescape(p[2]);
					values[k] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
		/// <summary>
		/// Each Set call rewrites the whole file at once; Unity keeps changes in memory until Save
		/// is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var kv in Values)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				lines.Add(t + "\t" + Escape(kv.Key) + "\t" + Escape(v));
			}
			System.IO.File.WriteAllLines(File, lines);
		}

		internal static void Clear()
		{
			values = null;
			if (System.IO.File.Exists(File)) System.IO.File.Delete(File);
		}
	}
}
