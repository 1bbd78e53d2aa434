using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

// The CSV reader of the common utilities (a Zalleren.Net2.CommonUtils assembly not in the source),
// with the member CsvManager calls.
namespace Zalleren.Net2.CommonUtils
{
	public static class CSVReader
	{
		/// <summary>
		/// Reads a delimited file into a table of text columns. A field may be quoted, holding
		/// delimiters, line breaks and doubled quotes; blank lines are skipped. The first row gives
		/// the column names when firstRowHasHeaders is set, and otherwise only the column count. A
		/// row with more fields than there are columns throws ArgumentException; a shorter row
		/// leaves the missing fields empty. A null encoding reads UTF-8 or the file's byte order mark.
		/// </summary>
		public static DataTable ReadCSVFile(string fileName, bool firstRowHasHeaders, string delimiter, Encoding encoding)
		{
			var table = new DataTable();
			string text;
			using (var reader = new StreamReader(fileName, encoding ?? Encoding.UTF8, true))
			{
				text = reader.ReadToEnd();
			}

			bool first = true;
			foreach (var fields in ReadRows(text, delimiter))
			{
				if (first)
				{
					first = false;
					foreach (var field in fields)
					{
						table.Columns.Add(firstRowHasHeaders ? field : null, typeof(string));
					}
					if (firstRowHasHeaders)
					{
						continue;
					}
				}
				table.Rows.Add(fields.ToArray());
			}

			return table;
		}

		private static IEnumerable<List<string>> ReadRows(string text, string delimiter)
		{
			var fields = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			bool rowHasText = false;
			int i = 0;

			while (i < text.Length)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"')
					{
						if (i + 1 < text.Length && text[i + 1] == '"')
						{
							field.Append('"');
							i += 2;
							continue;
						}
						quoted = false;
					}
					else
					{
						field.Append(c);
					}
					i++;
				}
				else if (c == '"' && field.Length == 0)
				{
					quoted = true;
					rowHasText = true;
					i++;
				}
				else if (string.CompareOrdinal(text, i, delimiter, 0, delimiter.Length) == 0)
				{
					fields.Add(field.ToString());
					field.Clear();
					rowHasText = true;
					i += delimiter.Length;
				}
				else if (c == '\r' || c == '\n')
				{
					if (rowHasText || field.Length > 0)
					{
						fields.Add(field.ToString());
						yield return fields;
						fields = new List<string>();
					}
					field.Clear();
					rowHasText = false;
					i += (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ? 2 : 1;
				}
				else
				{
					field.Append(c);
					i++;
				}
			}

			if (rowHasText || field.Length > 0)
			{
				fields.Add(field.ToString());
				yield return fields;
			}
		}
	}
}
