// A stand-in for the MS Access (Jet) database engine and its OleDb provider, which don't run on
// Linux: an ADO.NET provider that runs the reports' Jet SQL on SQLite. The report host registers
// it as "System.Data.OleDb".
using System.Data.Common;

namespace AccessStandIn
{
    public class JetProviderFactory : DbProviderFactory
    {
        public static readonly JetProviderFactory Instance = new JetProviderFactory();

        public override DbConnection CreateConnection()
        {
            return new JetConnection();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new JetDataAdapter();
        }
    }
}
