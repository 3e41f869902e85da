/*
 * Reads and writes one ini file with no cached state: each call loads every line from disk, finds
 * the key with the shared FindKey scan, and a write saves the whole list back. Section and key
 * names match case-insensitively, with surrounding spaces ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NtNorrafenPrinter.Main.Helpers
{
	/// <summary>
	/// 读写 ini 配置文件（[节] 与 键=值），托管代码实现。
	/// </summary>
	public class IniFile
	{
		private readonly string fileName;

		public IniFile(string fileName)
		{
			this.fileName = fileName;
		}

		/// <summary>
		/// 读取指定节中的键值，不存在时返回默认值
		/// </summary>
		public string ReadString(string section, string key, string defaultValue)
		{
			List<string> lines = ReadLines();
			int index = FindKey(lines, section, key, out _);
			return index < 0 ? defaultValue : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
		}

		/// <summary>
		/// 写入指定节中的键值：已有的键就地替换，没有的键（以及节、文件）则添加
		/// </summary>
		public void WriteString(string section, string key, string value)
		{
			List<string> lines = ReadLines();
			int sectionEnd;
			int index = FindKey(lines, section, key, out sectionEnd);
			string line = key + "=" + value;
			// An existing key is replaced in place. A new key goes after the section's last
			// non-empty line, so a blank line before the next section stays in place. A missing
			// section is appended at the end.
			if (index >= 0)
				lines[index] = line;
			else if (sectionEnd >= 0)
				lines.Insert(sectionEnd, line);
			else
			{
				lines.Add("[" + section + "]");
				lines.Add(line);
			}
			// The file is rewritten whole; a missing file is created, but its directory must
			// exist.
			File.WriteAllLines(fileName, lines);
		}

		private List<string> ReadLines()
		{
			// A missing file acts as empty, so reads give the default and writes create it.
			return File.Exists(fileName) ? new List<string>(File.ReadAllLines(fileName)) : new List<string>();
		}

		/// <summary>
		/// 查找节中键所在的行；sectionEnd 为节中最后一个非空行之后的位置，节不存在时为 -1
		/// </summary>
		private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
		{
			sectionEnd = -1;
			bool inSection = false;
			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					// Each header resets inSection, so a same-named key in another section never
					// matches.
					inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
					// Setting the end right after the header makes a key added to an empty section
					// land just below it.
					if (inSection) sectionEnd = i + 1;
				}
				else if (inSection && line.Length > 0)
				{
					// Blank lines do not move the end. With the header at 3, keys at 4 and 5 and a
					// blank line at 6, sectionEnd is 6, so an insert goes before the blank line.
					sectionEnd = i + 1;
					int equals = line.IndexOf('=');
					if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
						return i;
				}
			}
			return -1;
		}
	}
}
