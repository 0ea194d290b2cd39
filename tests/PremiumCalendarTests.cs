/*
 * Checks the premium calendar report, which returns an MI table and a VMPro table of the premiums
 * due in the current financial year. Each test starts from the base class's fresh database. The
 * constructor adds two MI policies and one VMPro policy, and a test may add more. Run then passes
 * the six null filters, the default flags and the test's overrides to PremiumCalendarMI. The
 * assertions compare policy numbers sorted and joined with "|".
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF;
using Xunit;

namespace BackEnd.Tests
{
    public class PremiumCalendarTests : ReportDatabase
    {
        /// <summary>
        /// Every run passes these six filter names as null. A test narrows the report by giving one
        /// of them again with a view.
        /// </summary>
        static readonly string[] Filters = { "TempAgencyTable", "TempBranchTable", "TempSaleChnlTable", "TempInsurerTable", "TempCustomerGroupTable", "TempPolicyHolderTable" };
        /// <summary>
        /// This is 1 April of the financial year that the base class derives from today, and every
        /// due date is placed relative to it.
        /// </summary>
        static readonly DateTime YearStart = new DateTime(FinancialYear, 4, 1);

        public PremiumCalendarTests()
        {
            // Policy 101 has member 1, sale channel 1, agent 7 and status 1, and is paid yearly
            // with a premium due 40 days into the year.
            AddPolicy(101, 1, 1, 7, 1, "Y", YearStart.AddDays(40));
            // Policy 102 is due on 31 March, the last day of the year, so the first test shows
            // that the year's end is included.
            AddPolicy(102, 3, 2, 8, 1, "Y", YearStart.AddYears(1).AddDays(-1));
            // L-1 belongs to member 1 and agency AG1, has status I, and falls due 100 days into
            // the year.
            AddLicPolicy("L-1", 1, "AG1", "I", "Y", YearStart.AddDays(100));
        }

        DataSet Run(params object[] namesAndValues)
        {
            // These defaults leave out lapsed and record statuses and show the VMPro data. The
            // test's pairs come after them, so a name given in both is added twice, with the
            // test's value last.
            object[] defaults = { "IncludeRecord", false, "IncludeLapsed", false, "ShowLicData", true, "FinancialYear", FinancialYear };
            return new PremiumCalendarMI(dataLib).ProcessReportData(Parameters(Filters, defaults.Concat(namesAndValues).ToArray()));
        }

        [Fact]
        public void ListsThePremiumsDueInTheFinancialYear()
        {
            // This premium falls due on 1 April of the next year, one day after 102's, so it must
            // not be listed.
            AddPolicy(103, 2, 1, 7, 1, "Y", YearStart.AddYears(1));

            DataSet report = Run();

            DataTable miData = report.Tables["PremCalenData"];
            Assert.Equal("REpremCalenDataSet", report.DataSetName);
            Assert.Equal("P-101|P-102", Values(miData, "PoliNumb"));
            Assert.Equal(new DateTime(FinancialYear + 1, 3, 31), miData.Select("PoliKey = 102")[0]["DueDate"]);
            Assert.Equal("Member 3", miData.Select("PoliKey = 102")[0]["ShorName"]);
            Assert.Equal("L-1", Values(report.Tables["PremCalenDataVmpro"], "PoliNumb"));
            Assert.Equal("VMPro", report.Tables["PremCalenDataVmpro"].Rows[0]["Application"]);
        }

        [Theory]
        [InlineData(false, false, "P-101|P-102", "L-1")]
        [InlineData(true, false, "P-101|P-102|P-104", "L-1|L-2")]
        [InlineData(false, true, "P-101|P-102|P-105", "L-1|L-3")]
        public void LeavesOutLapsedAndRecordStatusesUnlessIncludedAndSinglePayments(bool includeLapsed, bool includeRecord, string miPolicies, string vmproPolicies)
        {
            // Per the expected data, 104 (status 4) appears only with IncludeLapsed and 105
            // (status 8) appears only with IncludeRecord.
            AddPolicy(104, 1, 1, 7, 4, "Y", YearStart.AddDays(10));
            AddPolicy(105, 1, 1, 7, 8, "Y", YearStart.AddDays(10));
            // A single premium (mode S) is never listed whatever the flags are, and neither is L-4
            // with mode O.
            AddPolicy(106, 1, 1, 7, 1, "S", YearStart.AddDays(10));
            // L-2 (status L) appears only with IncludeLapsed, and L-3 (status R) only with
            // IncludeRecord.
            AddLicPolicy("L-2", 1, "AG1", "L", "Y", YearStart.AddDays(10));
            AddLicPolicy("L-3", 1, "AG1", "R", "Y", YearStart.AddDays(10));
            AddLicPolicy("L-4", 1, "AG1", "I", "O", YearStart.AddDays(10));

            DataSet report = Run("IncludeLapsed", includeLapsed, "IncludeRecord", includeRecord);

            Assert.Equal(miPolicies, Values(report.Tables["PremCalenData"], "PoliNumb"));
            Assert.Equal(vmproPolicies, Values(report.Tables["PremCalenDataVmpro"], "PoliNumb"));
        }

        [Fact]
        public void AnMIAgencyFilterKeepsThatAgencysPolicies()
        {
            // Agent 7 holds only 101, and no policy has agent 9. With only MI agencies chosen, the
            // VMPro table still exists but has no rows.
            DataSet report = Run("TempAgencyTable", Agencies("MI,7", "MI,9"));

            Assert.Equal("P-101", Values(report.Tables["PremCalenData"], "PoliNumb"));
            Assert.Empty(report.Tables["PremCalenDataVmpro"].Rows);
        }

        [Fact]
        public void AVMProAgencyFilterEmptiesTheMIDataAndKeepsThatAgencysVMProPolicies()
        {
            AddLicPolicy("L-5", 3, "AG2", "I", "Y", YearStart.AddDays(10));

            // AG1 selects L-1, while L-5's AG2 is not chosen. AG'3 matches no policy and carries
            // an apostrophe inside the value.
            DataSet report = Run("TempAgencyTable", Agencies("VMPro,AG1", "VMPro,AG'3"));

            Assert.Empty(report.Tables["PremCalenData"].Rows);
            Assert.Equal("L-1", Values(report.Tables["PremCalenDataVmpro"], "PoliNumb"));
        }

        [Fact]
        public void ABranchFilterKeepsItsPoliciesAndWithoutBranchOneTurnsLicDataOff()
        {
            // Only policy 102 uses sale channel 2. Because branch 1 is not chosen, the VMPro table
            // is not created at all, unlike the empty table an MI agency filter gives.
            DataSet report = Run("TempBranchTable", View("LookUpID", 2));

            Assert.Equal("P-102", Values(report.Tables["PremCalenData"], "PoliNumb"));
            Assert.Null(report.Tables["PremCalenDataVmpro"]);
        }

        [Theory]
        [InlineData("TempCustomerGroupTable", "GrouID", "P-102", "")]
        [InlineData("TempPolicyHolderTable", "LookUpID", "P-101", "L-1")]
        public void ACustomerGroupOrPolicyholderFilterKeepsTheirMembersPolicies(string filter, string column, string miPolicies, string vmproPolicies)
        {
            // Group 2 holds only member 3, who owns 102 and no VMPro policy. Policyholder 1 is
            // member 1, who owns 101 and L-1.
            DataSet report = Run(filter, View(column, column == "GrouID" ? 2 : 1));

            Assert.Equal(miPolicies, Values(report.Tables["PremCalenData"], "PoliNumb"));
            Assert.Equal(vmproPolicies, Values(report.Tables["PremCalenDataVmpro"], "PoliNumb"));
        }
    }
}
