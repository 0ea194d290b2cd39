// Part of the stand-in for MS Access (Jet) and its OleDb provider: fills a table as Jet would type
// it. A table column takes its declared type; an expression column takes one type that fits all
// of its values.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace AccessStandIn
{
    public class JetDataAdapter : DbDataAdapter
    {
        protected override int Fill(DataTable[] dataTables, int startRecord, int maxRecords, IDbCommand command, CommandBehavior behavior)
        {
            DataTable table = dataTables[0];
            List<object[]> rows = new List<object[]>();
            Type[] types;

            using (IDataReader reader = command.ExecuteReader())
            {
                types = new Type[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    types[i] = DeclaredType(reader.GetDataTypeName(i));
                    table.Columns.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
            }

            for (int i = 0; i < types.Length; i++)
                table.Columns[i].DataType = types[i] ?? FittingType(rows, i);
            foreach (object[] values in rows)
            {
                for (int i = 0; i < values.Length; i++)
                    values[i] = ToType(values[i], table.Columns[i].DataType);
                table.Rows.Add(values);
            }
            return rows.Count;
        }

        /// <summary>
        /// The type of a column declared in the schema; null for an expression, for which SQLite
        /// names the storage class of the current value instead.
        /// </summary>
        static Type DeclaredType(string typeName)
        {
            switch (typeName.ToUpperInvariant())
            {
                case "LONG": return typeof(int);
                case "DOUBLE": return typeof(double);
                case "DATETIME": return typeof(DateTime);
                case "BIT": return typeof(bool);
                case "VARCHAR": return typeof(string);
                default: return null;
            }
        }

        static Type FittingType(List<object[]> rows, int column)
        {
            Type type = null;
            foreach (object[] values in rows)
            {
                if (values[column] is DBNull)
                    continue;
                if (values[column] is string || type == typeof(string))
                    return typeof(string);
                type = type == typeof(double) || values[column] is double ? typeof(double) : typeof(long);
            }
            return type ?? typeof(string);
        }

        static object ToType(object value, Type type)
        {
            if (value is DBNull)
                return value;
            if (type == typeof(DateTime))
                return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
