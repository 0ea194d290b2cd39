// Part of the stand-in for MS Access (Jet) and its OleDb provider: turns the Jet SQL of the reports
// into SQLite SQL.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace AccessStandIn
{
    public static class JetSql
    {
        /// <summary>
        /// How dates are stored, so that a date literal compares with them as text.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        static readonly ConcurrentDictionary<string, string> aliases = new ConcurrentDictionary<string, string>();

        // Outside string literals: #date#, [SELECT ...]. (a Jet derived table), [path].Table
        // (a table of another database file), Left( and Right( (keywords in SQLite), & and +.
        static readonly Regex jetToken = new Regex(
            @"'(?:[^']|'')*'|#(?<date>[^#]*)#|\[(?<select>SELECT\b[^\]]*)\]\.|\[(?<path>[^\]]*)\]\.(?=\w)|\b(?<function>Left|Right)\s*\(|[&+]",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns the SQLite form of jetSql and adds the database files it names to databaseFiles.
        /// </summary>
        public static string Translate(string jetSql, List<string> databaseFiles)
        {
            return jetSql == null ? null : jetToken.Replace(jetSql, token =>
            {
                if (token.Groups["date"].Success)
                    return "'" + ParseDate(token.Groups["date"].Value.Trim()).ToString(DateFormat, CultureInfo.InvariantCulture) + "'";
                if (token.Groups["select"].Success)
                    return "(" + Translate(token.Groups["select"].Value, databaseFiles) + ")";
                if (token.Groups["path"].Success)
                {
                    databaseFiles.Add(token.Groups["path"].Value);
                    return Alias(token.Groups["path"].Value) + ".";
                }
                if (token.Groups["function"].Success)
                    return "\"" + token.Groups["function"].Value + "\"(";
                return token.Value == "&" || token.Value == "+" ? "||" : token.Value;
            });
        }

        /// <summary>
        /// The name under which a database file is attached.
        /// </summary>
        public static string Alias(string databaseFile)
        {
            return aliases.GetOrAdd(Path.GetFullPath(databaseFile), file => "jetdb" + aliases.Count);
        }

        static DateTime ParseDate(string text)
        {
            DateTime date;
            if (DateTime.TryParseExact(text, "d/MMM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            return DateTime.Parse(text, CultureInfo.CurrentCulture);
        }
    }
}
