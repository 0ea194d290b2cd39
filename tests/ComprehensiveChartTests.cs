/*
 * Tests ComprehensiveChartMI against the ReportDatabase test database. The constructor seeds two
 * MI policies, one LIC policy and their cash flows, riders, ULIP transactions, NAV history and LIC
 * fund units, and each test may add policies of its own. Run merges a default parameter set with
 * the test's own filters and returns the report DataSet. Assertions compare the pipe-joined column
 * values that Values returns for the output tables.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF;
using Xunit;

namespace BackEnd.Tests
{
    public class ComprehensiveChartTests : ReportDatabase
    {
        static readonly string[] Filters = { "TempAgencyTable", "TempBranchTable", "TempSaleChnlTable", "TempInsurerTable", "TempCustomerGroupTable", "TempPolicyHolderTable", "TempPolicyStatus" };
        /// <summary>
        /// The financial year runs from 1 April of FinancialYear, so the policy dates below are set
        /// relative to that start.
        /// </summary>
        static readonly DateTime YearStart = new DateTime(FinancialYear, 4, 1);

        public ComprehensiveChartTests()
        {
            AddPolicy(101, 1, 1, 7, 1, "Y", YearStart.AddDays(40));
            // A date one year on, less a day, is 31 March of FinancialYear + 1, the last day of
            // the financial year. The test at 647 expects it as the due date in the premium
            // calendar.
            AddPolicy(102, 3, 2, 8, 1, "Y", YearStart.AddYears(1).AddDays(-1));
            AddLicPolicy("L-1", 1, "AG1", "I", "Y", YearStart.AddDays(100));
            // The cash flows are dated around Today: one 30 days back, one on 1 December next
            // year, and one 100 days ahead. The chart expects only the latter two, so a flow dated
            // before CashFlowDate is left out.
            Execute($@"INSERT INTO UXPoliCashFlow VALUES (101, '{Day(Today.AddDays(-30))}', 900, 'G', 'Past'),
                    (101, '{Day(new DateTime(Today.Year + 1, 12, 1))}', 1000, 'G', 'Survival benefit'), (102, '{Day(Today.AddDays(100))}', 500, 'N', 'Bonus');
                INSERT INTO UXRideMast VALUES (1, 'Accidental Death Benefit', 'ADB');
                INSERT INTO UXPoliRideInfo (PoliKey, RideID, RideSum) VALUES (101, 1, 100000);
                INSERT INTO vwUlipTranDetails VALUES (1, 102, 1, 'Equity', '{Day(Today.AddDays(-20))}', 19, 100), (2, 102, 2, 'Debt', '{Day(Today.AddDays(-20))}', 9, 50);
                INSERT INTO UXUlipTran (TranID, PoliKey, TranDate) VALUES (1, 102, '{Day(Today.AddDays(-20))}'), (2, 102, '{Day(Today.AddDays(-20))}');
                INSERT INTO UXUlipTranDeta (TranID, FundID, Units) VALUES (1, 1, 100), (2, 2, 50);
                INSERT INTO UXNAVHist VALUES (1, '{Day(Today.AddDays(-10))}', 20), (1, '{Day(Today.AddDays(10))}', 21), (2, '{Day(Today.AddDays(-5))}', 10);
                INSERT INTO vwLicUlipFundWiseUnits VALUES ('L-1', 77, '{Day(Today.AddDays(-20))}', 15, 1000);");
        }

        DataSet Run(params object[] namesAndValues)
        {
            // The given names and values follow these defaults in the list handed to Parameters,
            // so a test can restate a default such as ShowLicData.
            object[] defaults = { "IncludeLapsed", false, "IncludeRecord", false, "ShowLicData", true, "GenerateCalendar", true, "CashFlowDate", Today };
            return new ComprehensiveChartMI(dataLib).ProcessReportData(Parameters(Filters, defaults.Concat(namesAndValues).ToArray()));
        }

        [Fact]
        public void BuildsTheChartOfThePolicies()
        {
            DataSet report = Run();

            Assert.Equal("RECompreChartDataSet", report.DataSetName);
            Assert.Equal("P-101|P-102", Values(report.Tables["outputData"], "PoliNumb"));
            Assert.Equal("SLI - Secure Life", report.Tables["outputData"].Rows[0]["ProdShorName"]);
            DataTable cashFlows = report.Tables["CashFlowData"];
            Assert.Equal("Bonus|Survival benefit", Values(cashFlows, "CashFlowDesc"));
            // Policy 101's 'G' flow of 1000 fills Guaranted and leaves NonGuaranted null. Its Age
            // is expected as the flow's year, Today.Year + 1, minus 1980.
            Assert.Equal(new object[] { 1000.0, DBNull.Value, (long)(Today.Year + 1 - 1980) },
                new[] { "Guaranted", "NonGuaranted", "Age" }.Select(column => cashFlows.Select("PoliKey = 101")[0][column]));
            // Only policy 102's 'N' flow of 500 fills NonGuaranted; the leading empty entry is
            // policy 101's null.
            Assert.Equal("|500", Values(cashFlows, "NonGuaranted"));
            Assert.Equal("P-101", Values(report.Tables["RiderDetails"], "PoliNumb"));
            Assert.Equal(new DateTime(FinancialYear + 1, 3, 31), report.Tables["PremiumCalendarData"].Select("PoliKey = 102")[0]["DueDate"]);
            Assert.Equal("P-101|P-102", Values(report.Tables["PremiumCalendarData"], "PoliNumb"));
            Assert.Equal("L-1", Values(report.Tables["PremiumCalendarDataVMPro"], "PoliNumb"));
            Assert.Equal("1|2|3", Values(report.Tables["REFundValuationData"], "FundID"));
            Assert.Equal("L-1|P-102|P-102", Values(report.Tables["REFundValuationData"], "PoliNumb"));
            // Fund 1 is expected at 20, not at the 21 dated ten days ahead, and fund 2 at 10. That
            // is the latest NAV on or before today for each fund.
            Assert.Equal("10|20", Values(report.Tables["RENavHistData"], "NAV"));
            Assert.Equal("1|2|3", Values(report.Tables["MembGrouMapp"], "MembID"));
        }

        [Theory]
        [InlineData(new int[0], "P-101|P-102|P-103", "L-1|L-2")]
        [InlineData(new[] { 2, 8 }, "P-103|P-104", "L-2|L-3")]
        public void TurnsThePolicyStatusesIntoMIStatusCodesAndVMProLetters(int[] statuses, string miPolicies, string vmproPolicies)
        {
            AddPolicy(103, 1, 1, 7, 2, "Y", YearStart);
            AddPolicy(104, 1, 1, 7, 8, "Y", YearStart);
            AddLicPolicy("L-2", 1, "AG1", "P", "Y", YearStart);
            AddLicPolicy("L-3", 1, "AG1", "R", "Y", YearStart);

            DataSet report = Run("TempPolicyStatus", View("LookUpID", statuses.Cast<object>().ToArray()));

            Assert.Equal(miPolicies, Values(report.Tables["outputData"], "PoliNumb"));
            Assert.Equal(vmproPolicies, Values(report.Tables["PremiumCalendarDataVMPro"], "PoliNumb"));
        }

        [Theory]
        [InlineData(new[] { "MI,7", "VMPro,AG2" }, "P-101", "L-4")]
        [InlineData(new[] { "VMPro,AG2" }, "", "L-4")]
        [InlineData(new[] { "MI,7" }, "P-101", "")]
        public void SplitsTheAgenciesIntoMIIdsAndVMProCodes(string[] agencies, string miPolicies, string vmproPolicies)
        {
            AddLicPolicy("L-4", 3, "AG2", "I", "Y", YearStart);

            DataSet report = Run("TempAgencyTable", Agencies(agencies));

            Assert.Equal(miPolicies, Values(report.Tables["outputData"], "PoliNumb"));
            Assert.Equal(miPolicies, Values(report.Tables["PremiumCalendarData"], "PoliNumb"));
            Assert.Equal(vmproPolicies, Values(report.Tables["PremiumCalendarDataVMPro"], "PoliNumb"));
        }

        [Theory]
        [InlineData("TempBranchTable", new[] { 2 }, "P-102", true, false)]
        [InlineData("TempSaleChnlTable", new[] { 1 }, "P-101", true, true)]
        [InlineData("TempInsurerTable", new[] { 1 }, "P-101|P-102", true, false)]
        [InlineData("TempInsurerTable", new[] { 0, 1 }, "P-101|P-102", true, true)]
        [InlineData("TempInsurerTable", new[] { 0, 1 }, "P-101|P-102", false, false)]
        public void ABranchSalesChannelOrInsurerFilterKeepsItsPoliciesAndDecidesOnLicData(string filter, int[] ids, string miPolicies, bool showLicData, bool licData)
        {
            DataSet report = Run(filter, View("LookUpID", ids.Cast<object>().ToArray()), "ShowLicData", showLicData);

            Assert.Equal(miPolicies, Values(report.Tables["outputData"], "PoliNumb"));
            Assert.Equal(miPolicies, Values(report.Tables["PremiumCalendarData"], "PoliNumb"));
            Assert.Equal(licData, report.Tables.Contains("PremiumCalendarDataVMPro"));
        }

        [Theory]
        [InlineData("TempCustomerGroupTable", "GrouID", 2, "P-102", "")]
        [InlineData("TempPolicyHolderTable", "LookUpID", 1, "P-101", "L-1")]
        public void ACustomerGroupOrPolicyholderFilterKeepsTheirPolicies(string filter, string column, int id, string miPolicies, string vmproPolicies)
        {
            DataSet report = Run(filter, View(column, id));

            Assert.Equal(miPolicies, Values(report.Tables["outputData"], "PoliNumb"));
            Assert.Equal(miPolicies, Values(report.Tables["CashFlowData"], "PoliNumb"));
            Assert.Equal(vmproPolicies, Values(report.Tables["PremiumCalendarDataVMPro"], "PoliNumb"));
        }
    }
}
