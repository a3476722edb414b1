// Part of the stand-in (see Program.cs): the lookup tables, read from data/<db>.<table>.tsv,
// whose first line names the key column and the value column.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public class Table
    {
        public string KeyColumn;
        public Dictionary<string, string> Rows = new Dictionary<string, string>();
    }

    public static class Tables
    {
        private static readonly Dictionary<string, Table> all = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);

        public static void Load(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*.tsv"))
            {
                var lines = File.ReadAllLines(file);
                var table = new Table { KeyColumn = lines[0].Split('\t')[0] };
                for (int i = 1; i < lines.Length; i++)
                {
                    var cells = lines[i].Split('\t');
                    if (cells.Length == 2) table.Rows[cells[0]] = cells[1];
                }
                all[Path.GetFileNameWithoutExtension(file)] = table;
            }
        }

        /// <summary>The table [db].[dbo].[name], or null when there is none.</summary>
        public static Table Find(string db, string name)
        {
            Table table;
            return all.TryGetValue(db + "." + name, out table) ? table : null;
        }

        /// <summary>The value for key, or null when the table has no such row.</summary>
        public static string Lookup(Table table, string key)
        {
            string value;
            return table.Rows.TryGetValue(key, out value) ? value : null;
        }
    }
}
