/*
 * Stores header fields case-insensitively while keeping each name's first-seen spelling and order
 * for output. Every read and write goes through GetList, which lowercases the name and, when
 * asked, creates the value list and records the name once. Parse joins tab-continued lines and
 * splits each field at its first colon, and GetLines and ToString write one "Name: value" line per
 * value, in first-seen name order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NntpApp.util;

namespace obnetro.httpd
{
	/// <summary>Represents an HTTP header.</summary>
	public class HttpHeader
	{
		/// <summary>
		/// Keyed by the lowercased name; each list holds every value added for that name, in the
		/// order added.
		/// </summary>
		private Map<string, List<string>> values = new Map<string, List<string>>();
		private Set<string> seenNames = new Set<string>();
		/// <summary>
		/// Keeps the spelling from the first write of each name; Remove leaves the entry here, so
		/// GetNames filters through Contains and a later re-add keeps the old spelling and
		/// position.
		/// </summary>
		private List<string> names = new List<string>();

		/// <summary>Overwrites the given header.</summary>
		public void Set(string name, string value)
		{
			// A null value deletes the header instead of storing null.
			if (value == null)
			{
				Remove(name);
				return;
			}
			List<string> list = GetList(name, true);
			if (list.Count > 0)
				list.Clear();
			list.Add(value);
		}

		public void Remove(string name)
		{
			values.Remove(Normalize(name));
		}

		public void Add(string name, string value)
		{
			GetList(name, true).Add(value);
		}

		public string Get(string name)
		{
			List<string> list = GetList(name, false);
			if (list == null || list.Count == 0)
				return null;
			return list[0];
		}

		/// <summary>Gets the first value of the given header, or overwrites it.</summary>
		public string this[string name]
		{
			get { return Get(name); }
			set { Set(name, value); }
		}

		public bool Contains(string name)
		{
			List<string> list = GetList(name, false);
			return (list != null && list.Count > 0);
		}

		public string[] GetAll(string name)
		{
			List<string> list = GetList(name, false);
			if (list == null || list.Count == 0)
				return new string[0];
			return list.ToArray();
		}

		public string[] GetNames()
		{
			List<string> result = new List<string>();
			foreach (string name in names)
			{
				if (Contains(name))
					result.Add(name);
			}
			return result.ToArray();
		}

		/// <returns>The list of values, which may be empty, or null if it does not exist and create is false.</returns>
		private List<string> GetList(string name, bool create)
		{
			string norm = Normalize(name);
			// A null result means the header was never created or has been removed.
			List<string> list = values[norm];
			if (list == null && create)
			{
				AddName(name, norm);
				values[norm] = list = new List<string>();
			}
			return list;
		}

		private string Normalize(string name)
		{
			return name.ToLower();
		}

		private void AddName(string name, string normName)
		{
			if (seenNames.Add(normName))
				names.Add(name);
		}

		public static HttpHeader Parse(string[] lines)
		{
			HttpHeader header = new HttpHeader();
			string pending = null;
			foreach (string line in lines)
			{
				// A line starting with a tab continues the previous field: "X: a" followed by
				// "\tb" becomes "X: a b".
				if (line.StartsWith("\t") && pending != null)
				{
					pending = pending.Trim() + " " + line.Substring(1).Trim();
					continue;
				}
				if (pending != null)
				{
					Parse(header, pending);
					pending = null;
				}
				pending = line;
			}
			if (pending != null)
				Parse(header, pending);
			return header;
		}

		private static void Parse(HttpHeader header, string line)
		{
			// Splitting at the first colon keeps colons inside values; a line without any colon is
			// dropped.
			int idx = line.IndexOf(':');
			if (idx == -1)
				return;
			string name = line.Substring(0, idx).Trim();
			string value = line.Substring(idx + 1).Trim();
			header.Add(name, value);
		}

		public string[] GetLines()
		{
			List<string> result = new List<string>();
			foreach (string name in GetNames())
				foreach (string value in GetAll(name))
					result.Add(name + ": " + value);
			return result.ToArray();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string line in GetLines())
			{
				sb.Append(line);
				sb.Append("\r\n");
			}
			// The extra empty line marks the end of the header block.
			sb.Append("\r\n");
			return sb.ToString();
		}
	}
}
