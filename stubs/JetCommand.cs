// Part of the stand-in for MS Access (Jet) and its OleDb provider: a SQLite command that runs Jet
// SQL, attaching the databases that the SQL names by path before it runs.
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.Sqlite;

namespace AccessStandIn
{
    /// <summary>
    /// Translates command text from Jet SQL to SQLite, attaching the database files it names before
    /// running.
    /// </summary>
    public class JetCommand : SqliteCommand
    {
        List<string> databaseFiles = new List<string>();

        public override string CommandText
        {
            // Returns the translated text, not the text set, unlike OleDbCommand.
            get { return base.CommandText; }
            set { base.CommandText = JetSql.Translate(value, databaseFiles = new List<string>()); }
        }

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            Attach();
            return base.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            Attach();
            return base.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            Attach();
            return base.ExecuteScalar();
        }

        void Attach()
        {
            JetConnection connection = (JetConnection)Connection;
            foreach (string databaseFile in databaseFiles)
            {
                string alias = JetSql.Alias(databaseFile);
                if (connection.AttachedDatabases.Contains(alias))
                    continue;
                using (SqliteCommand attach = connection.CreateCommand())
                {
                    attach.CommandText = "ATTACH DATABASE @file AS " + alias;
                    attach.Parameters.AddWithValue("@file", databaseFile);
                    attach.ExecuteNonQuery();
                }
                connection.AttachedDatabases.Add(alias);
            }
        }
    }
}
