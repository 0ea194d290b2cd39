// Part of the stand-in for MS Access (Jet) and its OleDb provider: a SQLite connection that knows
// Jet's functions and hands out commands that translate Jet SQL.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace AccessStandIn
{
    public class JetConnection : SqliteConnection
    {
        /// <summary>
        /// The names of the databases attached to this connection; a pooled connection keeps them.
        /// </summary>
        internal HashSet<string> AttachedDatabases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public JetConnection()
        {
            CreateFunction("CStr", (object value) => IsNull(value) ? null : Convert.ToString(value, CultureInfo.CurrentCulture));
            CreateFunction("Int", (object value) => IsNull(value) ? null : (object)(long)Math.Floor(Convert.ToDouble(value, CultureInfo.CurrentCulture)));
            CreateFunction("Len", (string text) => text == null ? null : (object)text.Length);
            CreateFunction("Left", (string text, int length) => text?.Substring(0, Math.Min(length, text.Length)));
            CreateFunction("Right", (string text, int length) => text?.Substring(text.Length - Math.Min(length, text.Length)));
            CreateFunction("DateDiff", (string interval, string from, string to) => DateDiff(interval, from, to));
            CreateFunction("Date", () => DateTime.Today.ToString(JetSql.DateFormat, CultureInfo.InvariantCulture));
        }

        public override void Open()
        {
            base.Open();
            AttachedDatabases.Clear();
            using (SqliteCommand command = CreateCommand())
            {
                command.CommandText = "PRAGMA database_list";
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        AttachedDatabases.Add(reader.GetString(1));
                }
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            return new JetCommand { Connection = this };
        }

        static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        static object DateDiff(string interval, string from, string to)
        {
            // Only the yyyy interval works in this stub, and any other interval throws
            // NotSupportedException. Access's DateDiff also accepts intervals such as d, m and q.
            if (!string.Equals(interval, "yyyy", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("DateDiff interval " + interval);
            if (from == null || to == null)
                return null;
            return DateTime.Parse(to, CultureInfo.InvariantCulture).Year - DateTime.Parse(from, CultureInfo.InvariantCulture).Year;
        }
    }
}
