using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// Runs SQL on the database that the connection string named DataSourceKey points at, through
    /// the ADO.NET provider that the connection string names.
    /// </summary>
    public class DataLib
    {
        public string DataSourceKey { get; set; }

        DbProviderFactory Factory
        {
            get { return DbProviderFactories.GetFactory(ConfigurationManager.ConnectionStrings[DataSourceKey].ProviderName); }
        }

        /// <summary>
        /// Returns an open connection to the database of DataSourceKey.
        /// </summary>
        public IDbConnection GetConnection()
        {
            DbConnection connection = Factory.CreateConnection();
            connection.ConnectionString = ConfigurationManager.ConnectionStrings[DataSourceKey].ConnectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs the query on the connection and returns its rows in a table of the given name.
        /// </summary>
        public DataTable GetDataTable(IDbConnection connection, string sql, string tableName)
        {
            DataTable table = new DataTable(tableName);
            using (DbDataAdapter adapter = Factory.CreateDataAdapter())
            {
                adapter.SelectCommand = (DbCommand)connection.CreateCommand();
                adapter.SelectCommand.CommandText = sql;
                adapter.Fill(table);
            }
            return table;
        }

        public int ExecuteNonQuery(CommandType commandType, string sql)
        {
            return Execute(commandType, sql, command => command.ExecuteNonQuery());
        }

        public object ExecuteScalar(CommandType commandType, string sql)
        {
            return Execute(commandType, sql, command => command.ExecuteScalar());
        }

        /// <summary>
        /// Runs the SQL on a connection of its own, which is closed again afterwards.
        /// </summary>
        T Execute<T>(CommandType commandType, string sql, System.Func<IDbCommand, T> run)
        {
            using (IDbConnection connection = GetConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandType = commandType;
                command.CommandText = sql;
                return run(command);
            }
        }
    }
}
