using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Avail.RevitPlugin.UI.Helpers
{
    /// <summary>
    /// Reads delimited text such as a family's type catalog. A delimiter or line break inside a
    /// quoted part belongs to the field; the fields are returned as written, quotes included, so
    /// callers unquote them. Blank lines are skipped.
    /// </summary>
    public static class CSVReader
    {
        /// <summary>
        /// The first record (the header) and the records after it.
        /// </summary>
        public static Tuple<List<string>, List<List<string>>> ParseHeadAndTail(TextReader reader, char delimiter, char quote)
        {
            var records = Parse(reader, delimiter, quote);
            if (records.Count == 0)
            {
                return Tuple.Create(new List<string>(), new List<List<string>>());
            }
            return Tuple.Create(records[0], records.GetRange(1, records.Count - 1));
        }

        private static List<List<string>> Parse(TextReader reader, char delimiter, char quote)
        {
            var records = new List<List<string>>();
            var record = new List<string>();
            var field = new StringBuilder();
            var isQuoted = false;
            var isRecordEmpty = true;

            int next;
            while ((next = reader.Read()) != -1)
            {
                var c = (char)next;
                if (c == quote)
                {
                    isQuoted = !isQuoted;
                    field.Append(c);
                    isRecordEmpty = false;
                }
                else if (c == delimiter && !isQuoted)
                {
                    record.Add(field.ToString());
                    field.Clear();
                    isRecordEmpty = false;
                }
                else if ((c == '\r' || c == '\n') && !isQuoted)
                {
                    if (c == '\r' && reader.Peek() == '\n')
                    {
                        reader.Read();
                    }
                    if (!isRecordEmpty || field.Length > 0)
                    {
                        record.Add(field.ToString());
                        records.Add(record);
                    }
                    record = new List<string>();
                    field.Clear();
                    isRecordEmpty = true;
                }
                else
                {
                    field.Append(c);
                    isRecordEmpty = false;
                }
            }

            if (!isRecordEmpty || field.Length > 0)
            {
                record.Add(field.ToString());
                records.Add(record);
            }
            return records;
        }
    }
}
