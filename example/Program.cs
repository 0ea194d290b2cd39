// Does the report host's part: registers the database stand-in as the OleDb provider, runs the
// report named on the command line with no filter, and prints each table it returns.
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using AccessStandIn;
using Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;

DbProviderFactories.RegisterFactory("System.Data.OleDb", JetProviderFactory.Instance);
DataLib dataLib = new DataLib { DataSourceKey = "VMGSys_OleDB" };
ProcessParameters parameters = new ProcessParameters();
IProcessReportData report;

// Anything but exactly one argument falls to the usage message and exit code 1.
switch (args.Length == 1 ? args[0] : "")
{
    case "ComprehensiveChart":
        report = new ComprehensiveChartMI(dataLib);
        Add(null, "TempAgencyTable", "TempBranchTable", "TempSaleChnlTable", "TempInsurerTable", "TempCustomerGroupTable", "TempPolicyHolderTable", "TempPolicyStatus");
        Add(true, "IncludeLapsed", "IncludeRecord", "ShowLicData", "GenerateCalendar");
        parameters.Add("CashFlowDate", DateTime.Today);
        break;
    case "PremiumCalendar":
        report = new PremiumCalendarMI(dataLib);
        Add(null, "TempAgencyTable", "TempBranchTable", "TempSaleChnlTable", "TempInsurerTable", "TempCustomerGroupTable", "TempPolicyHolderTable");
        Add(true, "IncludeLapsed", "IncludeRecord", "ShowLicData");
        // Financial years start in April. Run in January of year Y this gives Y - 1, and run in
        // April of Y it gives Y.
        parameters.Add("FinancialYear", DateTime.Today.Month < 4 ? DateTime.Today.Year - 1 : DateTime.Today.Year);
        break;
    case "PolicyFactSheet":
        report = new PolicyFactSheetMI(dataLib);
        Add(null, "TempAgencyTable", "TempBranchTable", "TempSaleChnlTable", "TempInsurerTable", "TempPolicyTable", "TempGroupTable", "TempCustomerTable", "TempLICPolicyTable");
        break;
    case "ProductFactSheet":
        report = new ProductFactSheetMI(dataLib);
        parameters.Add("BrochurePath", "brochures");
        parameters.Add("DecryptedPath", "decrypted");
        // ProductFactSheet gets an empty, column-less view for its two filters instead of null.
        Add(new DataView(new DataTable()), "TempProductTable", "TempInsurerTable");
        break;
    default:
        Console.WriteLine("usage: Example ComprehensiveChart|PremiumCalendar|PolicyFactSheet|ProductFactSheet");
        return 1;
}

// Tables print in the order the report added them to its DataSet.
foreach (DataTable table in report.ProcessReportData(parameters).Tables)
{
    Console.WriteLine("== " + table.TableName + " (" + table.Rows.Count + " rows)");
    Console.WriteLine(string.Join(" | ", table.Columns.Cast<DataColumn>().Select(column => column.ColumnName)));
    foreach (DataRow row in table.Rows)
        Console.WriteLine(string.Join(" | ", row.ItemArray));
}
return 0;

// This local function adds to the shared parameters. A name given twice keeps its last value,
// because ProcessParameters.Add replaces an existing entry.
void Add(object value, params string[] names)
{
    foreach (string name in names)
        parameters.Add(name, value);
}
