/*
 * Tests PolicyFactSheetMI against the ReportDatabase test database. The constructor seeds two MI
 * policies dated today together with their lookups, telephones, additional info, riders, cash
 * flows, annuities, premium deposits, ULIP transactions and NAV history. Run passes only the
 * test's own parameters beside the eight filters. Assertions compare the pipe-joined values that
 * Values returns, and PolicyTables lists the tables that follow the policy filter.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF;
using Xunit;

namespace BackEnd.Tests
{
    public class PolicyFactSheetTests : ReportDatabase
    {
        static readonly string[] Filters = { "TempAgencyTable", "TempBranchTable", "TempSaleChnlTable", "TempInsurerTable", "TempPolicyTable", "TempGroupTable", "TempCustomerTable", "TempLICPolicyTable" };
        static readonly string[] PolicyTables = { "PolicyData", "AddiInfoData", "RiderData", "CashFlowData", "AnnuityData", "PremDepoData", "UlipTransData", "REFundLedgerTable" };

        public PolicyFactSheetTests()
        {
            AddPolicy(101, 1, 1, 7, 1, "Y", Today);
            AddPolicy(102, 3, 2, 8, 1, "Y", Today);
            Execute($@"INSERT INTO SXCombMast VALUES (1, 'Policy Status');
                INSERT INTO SXCombDeta VALUES (1, 'In force', '1', 1);
                INSERT INTO vwRelations VALUES (1, 'Spouse');
                INSERT INTO UCAddrTeleMapp VALUES (11, 1), (12, 2), (31, 3), (32, 4);
                INSERT INTO UCTeleMast VALUES (1, '020-1', 'Office', '', 1), (2, '020-2', 'Residence', '', 1), (3, '020-3', 'Office', '', 1),
                    (4, '020-4', 'Residence', '', 1);
                INSERT INTO UXPoliAddiInfo VALUES (1, 101, 1, 'Bank', 'City Bank'), (2, 102, 1, 'Bank', 'Town Bank');
                INSERT INTO UXRideMast VALUES (1, 'Accidental Death Benefit', 'ADB');
                INSERT INTO UXPoliRideInfo (PoliKey, RideID, RideSum) VALUES (101, 1, 100000), (102, 1, 50000);
                INSERT INTO UXPoliCashFlow VALUES (101, '2030-01-01 00:00:00', 1000, 'G', 'Survival benefit'), (102, '2031-01-01 00:00:00', 500, 'N', 'Bonus');
                INSERT INTO UXPoliAnnuInfo (PoliKey, AnnuAmou) VALUES (101, 4000), (102, 2000);
                INSERT INTO vwSXCombData VALUES ('Payment Modes', '1', 'Cheque');
                INSERT INTO UXPremDepo (PoliKey, Premium, ModeofPaym) VALUES (101, 1000, 1), (102, 1000, 1);
                INSERT INTO UXUlipTran (TranID, PoliKey, TranDate) VALUES (1, 101, '{Day(Today.AddDays(-20))}'), (2, 102, '{Day(Today.AddDays(-20))}');
                INSERT INTO UXUlipTranDeta (TranID, FundID, NAV, Units) VALUES (1, 1, 19, 100), (2, 2, 9, 50);
                INSERT INTO UXNAVHist VALUES (1, '{Day(Today.AddDays(-10))}', 20), (1, '{Day(Today.AddDays(10))}', 21), (2, '{Day(Today.AddDays(-5))}', 10),
                    (3, '{Day(Today.AddDays(-1))}', 15);");
        }

        DataSet Run(params object[] namesAndValues)
        {
            return new PolicyFactSheetMI(dataLib).ProcessReportData(Parameters(Filters, namesAndValues));
        }

        [Fact]
        public void BuildsTheFactSheetOfThePolicies()
        {
            DataSet report = Run();

            Assert.Equal("FactSheetDataSet", report.DataSetName);
            Assert.Equal("Nominee Relation|Policy Status", Values(report.Tables["AllModesData"], "CombDesc"));
            // Four telephone rows are expected: two with no member, and members 1 and 3, whose
            // office numbers are 020-1 and 020-3.
            Assert.Equal("||1|3", Values(report.Tables["CustOffiAddrTeleTable"], "MembID"));
            Assert.Equal("020-1|020-3", string.Join("|", report.Tables["CustOffiAddrTeleTable"].Select("MembID IS NOT NULL", "MembID").Select(row => row["TeleNo"])));
            Assert.Equal("||1|3", Values(report.Tables["CustResiAddrTeleTable"], "MembID"));
            foreach (string table in PolicyTables)
                Assert.Equal("101|102", Values(report.Tables[table], "PoliKey"));
            Assert.Equal("Agent 7|Agent 8", Values(report.Tables["PolicyData"], "Agency"));
            // Policy 102's cash flow is of type 'N', so its GuaAmount is null and shows as the
            // empty first entry.
            Assert.Equal("|1000", Values(report.Tables["CashFlowData"], "GuaAmount"));
            Assert.Equal("Cheque|Cheque", Values(report.Tables["PremDepoData"], "PayMode"));
            // Fund 3 has NAV history but no ULIP transaction.
            Assert.Equal("3", Values(report.Tables["VMProMIFundMapp"], "FundID"));
            Assert.Equal("Debt Fund|Equity Fund", Values(report.Tables["UlipTransData"], "FundName"));
            Assert.Equal("1|2", Values(report.Tables["UniqueFundIDData"], "FundID"));
            // NAVs are expected only for the funds with transactions (1 and 2). Each takes its
            // latest value on or before today: 20 rather than the future 21, and 10. Fund 3's 15
            // is not included.
            Assert.Equal("10|20", Values(report.Tables["RENavHistData"], "NAV"));
        }

        [Fact]
        public void APolicyFilterKeepsJustThatPolicyAndItsFunds()
        {
            // The policy filter is a table carrying the policy number and the insurer id as an
            // int.
            DataTable policies = new DataTable();
            policies.Columns.Add("PolicyNo");
            policies.Columns.Add("InsuId", typeof(int));
            policies.Rows.Add("P-101", 1);

            DataSet report = Run("TempPolicyTable", policies.DefaultView);

            foreach (string table in PolicyTables)
                Assert.Equal("101", Values(report.Tables[table], "PoliKey"));
            // Only fund 1, bought under policy 101, remains in the fund lists.
            Assert.Equal("1", Values(report.Tables["UniqueFundIDData"], "FundID"));
            Assert.Equal("1", Values(report.Tables["RENavHistData"], "FundID"));
        }

        [Theory]
        [InlineData("TempBranchTable", "LookUpID", 99)]
        [InlineData("TempLICPolicyTable", "PolicyNo", "L-1")]
        public void FiltersThatMatchNoPolicyGiveEveryPolicyTableEmptyWithItsColumns(string filter, string column, object value)
        {
            // Whether it is a branch id that no policy has or a LIC policy number, the filter
            // leaves every policy table empty but still shaped with its columns.
            DataSet report = Run(filter, View(column, value));

            foreach (string table in PolicyTables.Concat(new[] { "UniqueFundIDData", "RENavHistData" }))
            {
                Assert.Empty(report.Tables[table].Rows);
                Assert.NotEmpty(report.Tables[table].Columns);
            }
            // Lookup lists such as AllModesData are expected whatever the filter.
            Assert.Equal("In force|Spouse", Values(report.Tables["AllModesData"], "ListFielText"));
        }

        [Theory]
        [InlineData(new[] { "MI,7", "VMPro,8" }, "P-101")]
        [InlineData(new[] { "VMPro,8" }, "")]
        public void AnMIAgencyFilterLimitsThePolicyData(string[] agencies, string policies)
        {
            DataSet report = Run("TempAgencyTable", Agencies(agencies));

            Assert.Equal(policies, Values(report.Tables["PolicyData"], "PoliNumb"));
            // The agency filter narrows PolicyData alone; RiderData still holds both policies.
            Assert.Equal("101|102", Values(report.Tables["RiderData"], "PoliKey"));
        }

        [Theory]
        [InlineData("TempGroupTable", "GrouID", 2, "3")]
        [InlineData("TempCustomerTable", "LookUpID", 1, "1")]
        public void AGroupOrCustomerFilterKeepsTheirPoliciesAndTelephones(string filter, string column, int id, string member)
        {
            DataSet report = Run(filter, View(column, id));

            // All four telephone rows are expected, but only the chosen member's rows carry a
            // MembID. Group 2 resolves to member 3.
            Assert.Equal("|||" + member, Values(report.Tables["CustOffiAddrTeleTable"], "MembID"));
            Assert.Equal("|||" + member, Values(report.Tables["CustResiAddrTeleTable"], "MembID"));
            Assert.Equal(member, Values(report.Tables["PolicyData"], "MembID"));
        }
    }
}
