using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using AccessStandIn;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Each test gets a fresh database made from src/Schema.sql, with the masters that the policy
    /// reports share, and reaches it as a report host does: through the stand-in registered as
    /// the OleDb provider and a DataLib for "VMGSys_OleDB".
    /// </summary>
    public abstract class ReportDatabase
    {
        protected static readonly DateTime Today = DateTime.Today;
        protected static readonly int FinancialYear = Today.Month < 4 ? Today.Year - 1 : Today.Year;
        protected readonly DataLib dataLib = new DataLib { DataSourceKey = "VMGSys_OleDB" };

        protected ReportDatabase()
        {
            DbProviderFactories.RegisterFactory("System.Data.OleDb", JetProviderFactory.Instance);
            SqliteConnection.ClearAllPools();
            File.Delete("reports.db");
            File.Delete("reports-temp.db");
            Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
            Execute(@"INSERT INTO UXInsuMast VALUES (1, 'Sunrise Life', 'SLI'), (9, 'LIC', 'LIC');
                INSERT INTO UCBranMast VALUES (1, 'Main'), (2, 'Second');
                INSERT INTO UCSaleChanMast VALUES (1, 1, 'Direct'), (2, 2, 'Web');
                INSERT INTO UXAgenMast VALUES (7, 'Agent 7'), (8, 'Agent 8');
                INSERT INTO UCGrouMast VALUES (1, 'G001', 'Group 1', 1), (2, 'G002', 'Group 2', 3);
                INSERT INTO UCGrouDeta VALUES (1, 1, 'Member 1', 11, 12), (2, 1, 'Member 2', 21, 22), (3, 2, 'Member 3', 31, 32);
                INSERT INTO vwBaseGroupAddressTelephone (GrouID, GrouCode, GrouName, ShorName) VALUES (1, 'G001', 'Group 1', 'Member 1'),
                    (2, 'G002', 'Group 2', 'Member 3');
                INSERT INTO vwInsuProdPopUp VALUES (501, 1, 'SLI', 'Secure Life');
                INSERT INTO UXFundMast VALUES (1, 1, 'Equity Fund', 'Equity', NULL), (2, 1, 'Debt Fund', 'Debt', NULL), (3, 9, 'LIC Fund', 'LIC', 77);");
        }

        protected static void Execute(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=reports.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A date as the database stores it.
        /// </summary>
        protected static string Day(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// An MI policy 'P-key' of insurer 1 and product 501, held by the member, commenced in
        /// 2020, with one premium of 1000 due on the given date.
        /// </summary>
        protected static void AddPolicy(int poliKey, int membId, int saleChanId, int agenId, int status, string paymMode, DateTime due)
        {
            Execute($@"INSERT INTO UXPolicy VALUES ({poliKey}, 'P-{poliKey}', 1, 501, {membId}, {saleChanId}, {agenId}, 'Main', {status},
                    '2020-01-01 00:00:00', 20, 20, 'Jan', '{paymMode}', 100000, '2040-01-01 00:00:00');
                INSERT INTO vwPolicyDetails (PoliKey, PoliNumb, InsuID, InsuShorName, ProdID, ProdShorName, MembID, MembName, MembFullName,
                    MembBirtDate, GrouID, GrouCode, GrouName, SaleChanID, AgenID, PoliStatCode, CommDate)
                    SELECT P.PoliKey, P.PoliNumb, P.InsuID, 'SLI', P.ProdID, 'Secure Life', P.MembID, M.ShorName, M.ShorName,
                    '1980-06-15 00:00:00', M.GrouID, G.GrouCode, G.GrouName, P.SaleChanID, P.AgenID, P.PoliStatCode, P.CommDate
                    FROM (UXPolicy P INNER JOIN UCGrouDeta M ON P.MembID = M.MembID) INNER JOIN UCGrouMast G ON M.GrouID = G.GrouID
                    WHERE P.PoliKey = {poliKey};
                INSERT INTO vwPolicyDetailsComprehensive (PoliKey, PoliNumb, InsuID, InsuShorName, ProdID, ProdShorName, MembID, MembName,
                    MembBirtDate, GrouID, GrouCode, GrouName, SaleChanID, AgenID, PoliStatCode, CommDate)
                    SELECT PoliKey, PoliNumb, InsuID, InsuShorName, ProdID, ProdShorName, MembID, MembName, MembBirtDate, GrouID,
                    GrouCode, GrouName, SaleChanID, AgenID, PoliStatCode, CommDate FROM vwPolicyDetails WHERE PoliKey = {poliKey};
                INSERT INTO UXPoliPremSche VALUES ({poliKey}, '{Day(due)}', '{paymMode}', 1000);");
        }

        /// <summary>
        /// A VMPro (LIC) policy held by the member, commenced in 2019, its next premium due on the
        /// given date.
        /// </summary>
        protected static void AddLicPolicy(string policyNo, int membId, string agencyCd, string status, string paymMode, DateTime due)
        {
            Execute($@"INSERT INTO Policies VALUES ('{policyNo}', {membId}, 'G001', '{agencyCd}', '{status}', '2019-01-01 00:00:00', 500,
                    '{paymMode}', 'Jan', '2039-01-01 00:00:00', '{Day(due)}');
                INSERT INTO vwLicPolicyDetails (PoliNumb, InsuID, InsuShorName, MembID, GrouID, GrouCode, AgencyCd, Status, CommDate,
                    Premium, PaymMode, FUPDate, PremEndDate)
                    SELECT PolicyNo, 0, 'LIC', P.MembID, M.GrouID, 'G001', AgencyCd, Status, ComDate, Premium, Payment, FUPDate, PremEndDate
                    FROM Policies P INNER JOIN UCGrouDeta M ON P.MembID = M.MembID WHERE PolicyNo = '{policyNo}';");
        }

        /// <summary>
        /// The report's parameters: each filter null, then the given names and values.
        /// </summary>
        protected static ProcessParameters Parameters(string[] filters, object[] namesAndValues)
        {
            ProcessParameters parameters = new ProcessParameters();
            foreach (string filter in filters)
                parameters.Add(filter, null);
            for (int i = 0; i < namesAndValues.Length; i += 2)
                parameters.Add((string)namesAndValues[i], namesAndValues[i + 1]);
            return parameters;
        }

        /// <summary>
        /// A filter view of one column.
        /// </summary>
        protected static DataView View(string column, params object[] values)
        {
            DataTable table = new DataTable();
            table.Columns.Add(column, values.Length > 0 ? values[0].GetType() : typeof(int));
            foreach (object value in values)
                table.Rows.Add(value);
            return table.DefaultView;
        }

        /// <summary>
        /// An agency filter: Application and the agency's id in column 1, as "VMPro,AG1" or "MI,7".
        /// </summary>
        protected static DataView Agencies(params string[] agencies)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Application");
            table.Columns.Add("AgencyID");
            foreach (string agency in agencies)
                table.Rows.Add(agency.Split(','));
            return table.DefaultView;
        }

        /// <summary>
        /// The values of a column as text, sorted and joined with "|".
        /// </summary>
        protected static string Values(DataTable table, string column)
        {
            return string.Join("|", table.Rows.Cast<DataRow>().Select(row => Convert.ToString(row[column])).OrderBy(value => value, StringComparer.Ordinal));
        }
    }
}
