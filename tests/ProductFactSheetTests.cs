/*
 * Checks the product fact sheet report, which gathers product details, charges, premium modes,
 * riders and cash flows into named tables and writes decrypted copies of brochures. The
 * constructor adds two products of insurer 1 with their masters and charges. It also writes an
 * AES-encrypted brochure for product 502 into a temp folder. Run passes both folders and the
 * product and insurer filter views to ProductFactSheetMI. The tests check the table contents, the
 * decrypted brochure bytes, and how the filters and charge dates choose rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF;
using Xunit;

namespace BackEnd.Tests
{
    public class ProductFactSheetTests : ReportDatabase
    {
        /// <summary>
        /// Both folders sit at fixed places under the temp directory and are shared by every test.
        /// This works because the base class's assembly attribute turns off parallel test runs.
        /// </summary>
        static readonly string BrochurePath = Path.Combine(Path.GetTempPath(), "backend-brochures");
        static readonly string DecryptedPath = Path.Combine(Path.GetTempPath(), "backend-decrypted");
        /// <summary>
        /// These are the plain bytes the report must reproduce when it decrypts the brochure.
        /// </summary>
        static readonly byte[] Brochure = Encoding.UTF8.GetBytes("Growth Plus Plan: a unit-linked plan.");

        public ProductFactSheetTests()
        {
            // Product 501 gets features, a rider, extra info and a default cash flow rule. Product
            // 502 is unit-linked and gets the brochure, fund 1 and the dated charges, whose 2000
            // to 2099 span keeps them in force on any run date. The three premium limit rows yield
            // the three premium mode rows.
            Execute(@"INSERT INTO UXInsuMast VALUES (2, 'Other Life', 'OL');
                INSERT INTO UXProdMast (ProdID, InsuID, ProdName, ProdShorName, JoinLifeAvai, UnitLink, TermPTSame) VALUES
                    (501, 1, 'Secure Life Plan', 'Secure Life', 0, 0, 1), (502, 1, 'Growth Plus Plan', 'Growth Plus', 1, 1, 0);
                INSERT INTO UXProdFeat (ProdID, Surrender) VALUES (501, 'After 3 years');
                INSERT INTO UXProdBrocMast VALUES (502, 'growth-plus.pdf');
                INSERT INTO SXProdGrouMast VALUES (1, 'Savings');
                INSERT INTO UXProdGrouNameMapp VALUES (1, 501), (1, 502);
                INSERT INTO UXProdFundMapp VALUES (502, 1);
                INSERT INTO UXFundManaChar (ProdID, FundID, CharStarDate, CharEndDate, Charges) VALUES (502, 1, '2000-01-01 00:00:00', '2099-12-31 00:00:00', 1.35);
                INSERT INTO SXCombMast VALUES (1, 'Premium Modes');
                INSERT INTO SXCombDeta VALUES (1, 'Yearly', 'Y', 1), (1, 'Monthly', 'M', 2);
                INSERT INTO UXProdPremLimi VALUES (501, 'Y', 5000, 100000), (502, 'M', 1000, 10000), (502, 'Y', 12000, 120000);
                INSERT INTO UXProdAddiInfo VALUES (1, 501, 'Bank', 'Text', 50);
                INSERT INTO UXRideMast VALUES (1, 'Accidental Death Benefit', 'ADB');
                INSERT INTO UXProdRideMapp VALUES (501, 1);
                INSERT INTO UXPremAllocChar (ProdID, CharStarDate, CharEndDate, AlloChar) VALUES (502, '2000-01-01 00:00:00', '2099-12-31 00:00:00', 5);
                INSERT INTO UXPoliAdmiChar (ProdID, CharStarDate, CharEndDate, InitChar) VALUES (502, '2000-01-01 00:00:00', '2099-12-31 00:00:00', 60);
                INSERT INTO UXMortChar (ProdID, CharStarDate, CharEndDate, MaleChar, Remark) VALUES (502, '2000-01-01 00:00:00', '2099-12-31 00:00:00', 1.2, 'A');
                INSERT INTO vwSXCombData VALUES ('Cashflow Periods', '1', 'On completion of policy year'), ('Cashflow Amount', '1', '% of sum assured');
                INSERT INTO SXProdCashFlowMast VALUES (1, 'Survival benefit', 501);
                INSERT INTO UXProdCashFlowMast VALUES (1, 501, 1, 'Survival benefit', 'G', 1, 20, 20, 5, 1, 5, 20, 1, 10, 1, 0, 'Default');");
            Directory.CreateDirectory(BrochurePath);
            Directory.CreateDirectory(DecryptedPath);
            // Removes any copy left by an earlier test, so the final comparison with Brochure
            // proves that this run wrote the file.
            File.Delete(Path.Combine(DecryptedPath, "growth-plus.pdf"));
            using (Aes aes = Aes.Create())
            {
                // SHA-256 of a fixed string gives a 32-byte key, so this is AES-256. Aes.Create
                // has already made a random 16-byte IV.
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("YOUR_BROCHURE_KEY"));
                // The file holds the IV followed by the CBC ciphertext with the default PKCS7
                // padding. The report must read that layout to give back Brochure.
                File.WriteAllBytes(Path.Combine(BrochurePath, "growth-plus.pdf"), aes.IV.Concat(aes.EncryptCbc(Brochure, aes.IV)).ToArray());
            }
        }

        DataSet Run(int[] products, int[] insurers)
        {
            // No filter names are preset here. With an empty array, View makes a one-column int
            // view with no rows, and the first test shows that no product or insurer restriction
            // then applies.
            return new ProductFactSheetMI(dataLib).ProcessReportData(Parameters(new string[0], new object[] {
                "BrochurePath", BrochurePath, "DecryptedPath", DecryptedPath,
                "TempProductTable", View("LookUpID", products.Cast<object>().ToArray()),
                "TempInsurerTable", View("LookUpID", insurers.Cast<object>().ToArray()) }));
        }

        [Fact]
        public void BuildsTheFactSheetOfTheProductsAndDecryptsTheirBrochures()
        {
            // Empty product and insurer filters take every product, which here means 501 and 502.
            DataSet report = Run(new int[0], new int[0]);

            Assert.Equal("FactSheetDataSet", report.DataSetName);
            Assert.Equal("501|502", Values(report.Tables["ProductData"], "ProdID"));
            Assert.Equal("No|Yes", Values(report.Tables["ProductData"], "UnitLink"));
            // Values turns 501's missing brochure name into an empty string, which sorts first.
            Assert.Equal("|growth-plus.pdf", Values(report.Tables["ProductData"], "BrocName"));
            Assert.Equal("501|502", Values(report.Tables["ProductGroup"], "ProdID"));
            Assert.Equal("1.35", Values(report.Tables["FundData"], "Charges"));
            // The values are compared in the report's row order rather than sorted, so row order
            // is part of the check. 501's yearly limit and 502's yearly and monthly limits give
            // two Yearly rows and one Monthly row.
            Assert.Equal("Yearly|Yearly|Monthly", string.Join("|", report.Tables["PremModesData"].Rows.Cast<DataRow>().Select(row => row["ListFielText"])));
            Assert.Equal("Bank", Values(report.Tables["ProdAddiInfoData"], "ColuName"));
            Assert.Equal("ADB", Values(report.Tables["RiderData"], "RideShorName"));
            Assert.Equal("5", Values(report.Tables["PremiumAllocationCharges"], "AlloChar"));
            Assert.Equal("60", Values(report.Tables["PolicyAdminCharges"], "InitChar"));
            Assert.Equal("1.2", Values(report.Tables["MortalityCharges"], "MaleChar"));
            Assert.Equal("Survival benefit", Values(report.Tables["CashFlowData"], "CashFlowDesc"));
            // Proves decryption end to end, because the written file must equal the original
            // bytes.
            Assert.Equal(Brochure, File.ReadAllBytes(Path.Combine(DecryptedPath, "growth-plus.pdf")));
        }

        [Theory]
        [InlineData(new[] { 501 }, new int[0], "501")]
        [InlineData(new int[0], new[] { 2 }, "601")]
        [InlineData(new[] { 501, 601 }, new[] { 1 }, "501")]
        [InlineData(new int[0], new[] { 3 }, null)]
        public void ResolvesTheProductsFromTheProductAndInsurerFilters(int[] products, int[] insurers, string chosen)
        {
            // Product 601 belongs to insurer 2, which gives the insurer filter a product outside
            // insurer 1.
            Execute("INSERT INTO UXProdMast (ProdID, InsuID, ProdName) VALUES (601, 2, 'Other Plan')");

            // In the third case both filters apply together: 601 is named but belongs to insurer
            // 2, so only 501 remains.
            DataSet report = Run(products, insurers);

            // Insurer 3 has no products, and then the report returns a dataset with no tables at
            // all rather than empty ones.
            if (chosen == null)
                Assert.Empty(report.Tables);
            else
                Assert.Equal(chosen, Values(report.Tables["ProductData"], "ProdID"));
        }

        [Fact]
        public void TakesOnlyTheChargesInForceTodayAndMortalityChargesOfRemarkA()
        {
            // Adds a fund charge and an allocation charge that ended yesterday, and an admin
            // charge that starts tomorrow. It also adds a remark B mortality charge in force
            // throughout, and a remark A one that starts and ends today.
            Execute($@"INSERT INTO UXProdFundMapp VALUES (502, 2);
                INSERT INTO UXFundManaChar (ProdID, FundID, CharStarDate, CharEndDate, Charges) VALUES (502, 2, '2000-01-01 00:00:00', '{Day(Today.AddDays(-1))}', 9);
                INSERT INTO UXPremAllocChar (ProdID, CharStarDate, CharEndDate, AlloChar) VALUES (502, '2000-01-01 00:00:00', '{Day(Today.AddDays(-1))}', 9);
                INSERT INTO UXPoliAdmiChar (ProdID, CharStarDate, CharEndDate, InitChar) VALUES (502, '{Day(Today.AddDays(1))}', '2099-12-31 00:00:00', 9);
                INSERT INTO UXMortChar (ProdID, CharStarDate, CharEndDate, MaleChar, Remark) VALUES (502, '2000-01-01 00:00:00', '2099-12-31 00:00:00', 9, 'B'),
                    (502, '{Day(Today)}', '{Day(Today)}', 2.5, 'A');");

            DataSet report = Run(new int[0], new int[0]);

            // Fund 2 still gets a row because it is mapped to 502. Its only charge has ended,
            // though, so its Charges value is empty.
            Assert.Equal("1|2", Values(report.Tables["FundData"], "FundID"));
            Assert.Equal("|1.35", Values(report.Tables["FundData"], "Charges"));
            Assert.Equal("5", Values(report.Tables["PremiumAllocationCharges"], "AlloChar"));
            Assert.Equal("60", Values(report.Tables["PolicyAdminCharges"], "InitChar"));
            // 2.5 is kept even though its start and end are both today at midnight, so both bounds
            // count. Remark B's 9 is dropped even though it is in force.
            Assert.Equal("1.2|2.5", Values(report.Tables["MortalityCharges"], "MaleChar"));
        }

        [Fact]
        public void TakesACashFlowRulesUserRowsInsteadOfItsDefaults()
        {
            // Rule 2 of product 502 has both a default row and a user row, while rule 1 of 501 has
            // only its default.
            Execute(@"INSERT INTO SXProdCashFlowMast VALUES (2, 'Maturity benefit', 502);
                INSERT INTO UXProdCashFlowMast VALUES (2, 502, 1, 'Default maturity', 'G', 1, 10, 10, 1, 1, 1, 10, 1, 100, 1, 0, 'Default');
                INSERT INTO UXProdCashFlowUser VALUES (2, 502, 1, 'User maturity', 'N', 0, 1, 10, 0, 1, 1, 10, 1, 0, 1, 1, 'User');");

            DataSet report = Run(new int[0], new int[0]);

            DataTable cashFlows = report.Tables["CashFlowData"];
            // There is one row per rule: rule 1 comes from its defaults, and rule 2 from its user
            // row, so rule 2's default row does not appear.
            Assert.Equal("Default|User", Values(cashFlows, "Source"));
            DataRow defaults = cashFlows.Select("Source = 'Default'")[0];
            // The texts must match exactly, spacing included. In the default row, 'G' gives
            // Guaranteed, the pair 20, 20 gives 20:20 year(s), and the amount 10 gives 10% of sum
            // assured.
            Assert.Equal(new object[] { "Guaranteed", "Multiple", "20:20 year(s)",
                "5 year(s) On completion of policy year and thereafter every 5 year till 20 year(s)  completion of policy year", "10% of sum assured" },
                new[] { defaults["Type"], defaults["Frequency"], defaults["AppliesTo"], defaults["When"], defaults["HowMuch"] });
            DataRow user = cashFlows.Select("Source = 'User'")[0];
            // In the user row, 'N' gives Non-Guaranteed and 1, 10 gives 1:10 year(s). The When
            // text has no leading period, so it starts with a space. The amount text has no number
            // and ends with (Compounding).
            Assert.Equal(new object[] { "Non-Guaranteed", "Single", "1:10 year(s)", " On completion of policy year", "% of sum assured (Compounding)" },
                new[] { user["Type"], user["Frequency"], user["AppliesTo"], user["When"], user["HowMuch"] });
        }
    }
}
