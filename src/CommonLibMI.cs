/*
 * Builds the temp tables that report SQL joins against, and the member list behind group and
 * policyholder filters. Every public CreateTempTable overload funnels into the private one. That
 * one drops and recreates the named table on the caller's connection, then inserts one
 * parameterized row per row of the key view. GetGroupMembersTable opens its own connection from
 * the DataLib given to the constructor, gathers the member ids of each chosen group, adds the
 * chosen policyholders' ids, and lets a HashSet drop repeats. Execute and CreateCommand build
 * every command, binding values to parameter names by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    /// <summary>
    /// Copies the key values of a report filter into a temp table that the report queries join,
    /// and resolves customer groups into their members.
    /// </summary>
    public class CommonLibMI
    {
        DataLib dataLib = null;

        public CommonLibMI(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        /// <summary>
        /// (Re)creates tableName ("[temp db path].Name") with one column IDFld holding the keyColumn
        /// value of each row, and returns tableName.
        /// </summary>
        public string CreateTempTable(IDbConnection conn, string tableName, DataView keyView, string keyColumn)
        {
            // Each value goes under the fixed column name IDFld, whatever the source column is
            // called, so queries can join on IDFld.
            return CreateTempTable(conn, tableName, keyView, new string[] { keyColumn }, new string[] { "IDFld" });
        }

        public string CreateTempTable(IDbConnection conn, string tableName, DataTable keyTable, string keyColumn)
        {
            return CreateTempTable(conn, tableName, keyTable.DefaultView, keyColumn);
        }

        /// <summary>
        /// (Re)creates tableName with one column named after each key column, holding its values.
        /// </summary>
        public string CreateTempTable(IDbConnection conn, string tableName, DataView keyView, string[] keyColumns)
        {
            // Here the temp table's columns take the key columns' own names.
            return CreateTempTable(conn, tableName, keyView, keyColumns, keyColumns);
        }

        private string CreateTempTable(IDbConnection conn, string tableName, DataView keyView, string[] keyColumns, string[] fieldNames)
        {
            string[] fieldDefinitions = new string[fieldNames.Length];
            string[] parameterNames = new string[fieldNames.Length];

            try
            {
                // The DROP comes first so that each run refills the table from scratch on the same
                // connection.
                Execute(conn, "DROP TABLE " + tableName);
            }
            catch
            {
                //Ignore the Error Here. Since, When the Table Doesn't Exists This Error is Thrown
            }

            for (int i = 0; i < fieldNames.Length; i++)
            {
                // The type comes from the view's underlying table, and Columns[name] gives null
                // for an absent column, so a key column that is missing throws here.
                Type keyType = keyView.Table.Columns[keyColumns[i]].DataType;
                // Only byte, short, int and long become Long; any other type, such as decimal,
                // double or string, becomes Text(255). An int InsuId gives "[InsuId] Long" and a
                // string PolicyNo gives "[PolicyNo] Text(255)".
                bool isWholeNumber = keyType == typeof(byte) || keyType == typeof(short) || keyType == typeof(int) || keyType == typeof(long);
                fieldDefinitions[i] = "[" + fieldNames[i] + "] " + (isWholeNumber ? "Long" : "Text(255)");
                parameterNames[i] = "@" + fieldNames[i];
            }
            Execute(conn, "CREATE TABLE " + tableName + " (" + string.Join(", ", fieldDefinitions) + ")");

            // With fields {PolicyNo, InsuId} this is "INSERT INTO T ([PolicyNo], [InsuId]) VALUES
            // (@PolicyNo, @InsuId)", one statement reused for every row.
            string insertSql = "INSERT INTO " + tableName + " ([" + string.Join("], [", fieldNames) + "]) VALUES (" + string.Join(", ", parameterNames) + ")";
            // Enumerating the view means only rows passing its RowFilter are copied. An empty view
            // leaves the table created but empty.
            foreach (DataRowView keyRow in keyView)
            {
                object[] values = new object[keyColumns.Length];
                for (int i = 0; i < keyColumns.Length; i++)
                    values[i] = keyRow[keyColumns[i]];

                Execute(conn, insertSql, parameterNames, values);
            }
            return tableName;
        }

        /// <summary>
        /// Returns one MembId row for each member of the chosen groups (GrouID) and each chosen
        /// policyholder (LookUpID), each member once.
        /// </summary>
        public DataTable GetGroupMembersTable(DataView groupView, DataView memberView)
        {
            DataTable members = new DataTable("GroupMembers");
            HashSet<long> memberIds = new HashSet<long>();
            members.Columns.Add("MembId", typeof(long));

            // The database is opened only when at least one group is chosen; a null or empty group
            // view makes no query.
            if (groupView != null && groupView.Count > 0)
            {
                using (IDbConnection conn = dataLib.GetConnection())
                {
                    foreach (DataRowView groupRow in groupView)
                    {
                        // There is one query per group, all on the same open connection.
                        using (IDbCommand command = CreateCommand(conn, "SELECT MembID FROM UCGrouDeta WHERE GrouID = @GrouID", new string[] { "@GrouID" }, new object[] { groupRow["GrouID"] }))
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                                memberIds.Add(Convert.ToInt64(reader[0]));
                        }
                    }
                }
            }

            // A null policyholder view is skipped; an empty one simply adds nothing.
            if (memberView != null)
            {
                foreach (DataRowView memberRow in memberView)
                    memberIds.Add(Convert.ToInt64(memberRow["LookUpID"]));
            }

            foreach (long memberId in memberIds)
                members.Rows.Add(memberId);
            return members;
        }

        private static void Execute(IDbConnection conn, string sql, string[] parameterNames = null, object[] values = null)
        {
            // With no names there are no parameters, so a null values array is never read.
            using (IDbCommand command = CreateCommand(conn, sql, parameterNames ?? new string[0], values))
            {
                command.ExecuteNonQuery();
            }
        }

        private static IDbCommand CreateCommand(IDbConnection conn, string sql, string[] parameterNames, object[] values)
        {
            IDbCommand command = conn.CreateCommand();
            command.CommandText = sql;
            // values must hold at least as many items as parameterNames; they are paired by index.
            for (int i = 0; i < parameterNames.Length; i++)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = parameterNames[i];
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
