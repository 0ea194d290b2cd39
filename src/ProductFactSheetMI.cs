/*
 * Gathers product fact sheet data for the chosen products into a DataSet of named tables. The
 * insurer and product selections, when non-empty, are stored as temp tables and intersected by one
 * query over UXProdMast. The surviving ids are written back to TempProductTable, which every later
 * query joins through the shared prodInString fragment. Product details, groups, funds, premium
 * modes, additional info, riders, current charges and cash flows are then read in turn, and the
 * brochures of the listed products are decrypted into a view folder along the way. When no product
 * survives the intersection, the DataSet is returned with no tables.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared;
using Bralerio.Shared.Report;
using Bralerio.AppServices.Exception;
using System.Configuration;

namespace Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF
{
    /// <summary>
    /// Implements IProcessReportData through the ProcessReportData method below.
    /// </summary>
    public class ProductFactSheetMI : IProcessReportData
    {

        /// <summary>
        /// Not referenced in this class.
        /// </summary>
        private enum ReportType : byte
        {
            Snapshot = 1,
            CompetitionTrack
        }
        /// <summary>
        /// Set only by the DataLib constructor and cleared in ProcessReportData's finally block, so
        /// each instance serves a single ProcessReportData call.
        /// </summary>
        Bralerio.Shared.DataAccess.DataLib dataLib;
        /// <summary>
        /// Created per call and cleared in the same finally block.
        /// </summary>
        Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.CommonLibMI commonLib;
        /// <summary>
        /// Key passed to SecurityMI.DecryptFile256 for every brochure file.
        /// </summary>
        const string KEY = "YOUR_BROCHURE_KEY";

        public ProductFactSheetMI()
        {

        }

        public ProductFactSheetMI(Bralerio.Shared.DataAccess.DataLib dataLibrary)
        {

            dataLib = dataLibrary;
        }

        /// <summary>
        /// Order matters here. Temp tables exist before queries name them, the narrowed product
        /// list is written back before prodInString is used, and the cash flow rules are read
        /// before the loop that fills the cash flow table.
        /// </summary>
        public DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            DataSet dsFactSheetData;
            DataView insuranceTable = new DataView();
            DataTable cashFlowTable = null;
            IDbConnection dbConnection = null;
            string tempFolderPath;
            string decryptedPath = "";
            string insuTableName;
            string prodTableName, prodInString = "", prodInSelect = "";
            string brochurePath = "";
            DataTable dtProductDetail, dtProductGroup, dtFundData, dtPremModesData, dtProdAddiInfoData, dtRiderData, dtPremiumAllocationCharges, dtCashFlowRuleID, dtCashFlowData;
            System.Text.StringBuilder sqlFilter = new System.Text.StringBuilder();
            try
            {


                // A single connection serves every temp table and query of the call.
                dbConnection = dataLib.GetConnection();
                commonLib = new CommonLibMI(dataLib);
                tempFolderPath = ConfigurationManager.AppSettings["TempDBPath"];
                // Folders for the encrypted brochures and for their decrypted copies. Both are
                // handed to DecryptBrochureToView once the product rows are known.
                brochurePath = processParameters.Item("BrochurePath").Value.ToString();
                decryptedPath = processParameters.Item("DecryptedPath").Value.ToString();



                //create the new table with the filtered Insurer's ids and send back the table name inorder
                //to use the same table in the next queries.

                DataView productTable = (DataView)processParameters.Item("TempProductTable").Value;

                // With no product selection, no temp table is made here, and the id query below
                // skips the product join.
                if (productTable.Count > 0)
                {
                    prodTableName = commonLib.CreateTempTable(dbConnection, "[" + tempFolderPath + "].TempProductTable", productTable, "LookUpID");

                }


                // The insurer view's row count later chooses the parentheses of the id query and
                // one of the early returns.
                insuranceTable = (DataView)processParameters.Item("TempInsurerTable").Value;

                if (insuranceTable.Count > 0)
                {
                    insuTableName = commonLib.CreateTempTable(dbConnection, "[" + tempFolderPath + "].TempInsurerTable", insuranceTable, "LookUpID");

                }

                sqlFilter.Length = 0;
                // The parentheses cover four cases. Both filters give (P JOIN insurer) JOIN
                // product; either filter alone closes the single parenthesis after its join;
                // neither gives (UXProdMast AS P ), which lists every product.
                sqlFilter.Append("SELECT P.ProdID as LookUpID  FROM (UXProdMast AS P ");
                if (insuranceTable.Count > 0)
                    sqlFilter.Append(" INNER JOIN [" + tempFolderPath + "].TempInsurerTable as C ON P.InsuID = C.IDFld ) ");

                if (productTable.Count > 0)
                sqlFilter.Append(" INNER JOIN [" + tempFolderPath + "].TempProductTable as B ON P.ProdID = B.IDFld ");
                if (!(insuranceTable.Count > 0))
                    sqlFilter.Append(" )");

                // The result replaces productTable, so it now holds the ids passing both filters,
                // in a LookUpID column like the original view.
                productTable = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "SelectedProducts").DefaultView;
                if (productTable.Count > 0)
                {
                    // CreateTempTable is called again under the TempProductTable name with the
                    // narrowed list, so later joins see only products passing both filters.
                    prodTableName = commonLib.CreateTempTable(dbConnection, "[" + tempFolderPath + "].TempProductTable", productTable, "LookUpID");

                    prodInSelect = "(";
                    // Every query below names its ProdID-bearing table P, so this one join
                    // fragment, aliased C, fits each of them.
                    prodInString = " INNER JOIN [" + tempFolderPath + "].TempProductTable as C ON P.ProdID = C.IDFld ";
                }


                dsFactSheetData = new DataSet("FactSheetDataSet");

                // Together the two checks return a DataSet with no tables whenever the narrowed
                // list is empty, with or without an insurer filter. Past this point, prodInString
                // always holds the join.
                if ((insuranceTable.Count > 0 && productTable.Count == 0))
                    return dsFactSheetData;

                if ((insuranceTable.Count == 0 && productTable.Count == 0))
                    return dsFactSheetData;

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.ProdID, P.InsuID, P.ProdName, I.InsuName, P.ProdCode, P.ProdShorName, P.ProdGrouName,");
                sqlFilter.Append(" P.ProdTypeCode, '' as ProductCategory, IIf(P.JoinLifeAvai = True, 'Yes', 'No') as JoinLifeAvai, iif(P.UnitLink, 'Yes', 'No') as UnitLink,");
                sqlFilter.Append(" IIf( P.TermPTSame = True, 'Always Same', 'Not Same')as TermPTSame, P.InForce, P.EffeDate,");
                sqlFilter.Append(" P.PlanDesc, P.MiniSum, P.MaxiSum, P.MiniTerm, P.MaxiTerm, P.MiniAge, P.MaxiAge, 0 as MinPremCeasAge,");
                sqlFilter.Append(" P.PremCeasAge, P.MiniMatuAge, P.MaxiMatuAge, P.ModeAllo, P.ALB , ");
                sqlFilter.Append(" F.Surrender , F.PartWith , F.Loan , F.MatuBene , F.BonusGA , F.DeatBene , F.TaxBene , F.LapsRule , F.GracPeri  , F.Exclusion , F.Others,PB.BrocName ");
                sqlFilter.Append(" FROM (((UXInsuMast AS I INNER JOIN UXProdMast AS P ON I.InsuID = P.InsuID)");
                sqlFilter.Append(" LEFT JOIN UXProdFeat F On P.ProdID =F.ProdID)");
                sqlFilter.Append(" LEFT JOIN UXProdBrocMast PB On P.ProdID = PB.ProdID)");
                sqlFilter.Append(prodInString);
              
                // Insurers are inner-joined while features and brochure names are left-joined, so
                // a product lacking them still gives one row with nulls there. IIf turns the
                // JoinLifeAvai, UnitLink and TermPTSame flags into display text.
                dtProductDetail = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "ProductData");
                dsFactSheetData.Tables.Add(dtProductDetail);
                // Only rows with a non-empty BrocName are passed, so products without a brochure
                // cause no file work. A file error here ends the report through the catch blocks
                // below.
                DecryptBrochureToView(dtProductDetail.Select("BrocName IS NOT NULL AND BrocName <> ''"), brochurePath, decryptedPath);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.ProdID, G.ProdGrouName ");
                sqlFilter.Append("FROM (SXProdGrouMast G INNER JOIN UXProdGrouNameMapp P ON G.ProdGrouID = P.ProdGrouID)");
                sqlFilter.Append(prodInString);
                // Group names come through the mapping table, so a product mapped to several
                // groups gives several rows.
                dtProductGroup = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "ProductGroup");
                dsFactSheetData.Tables.Add(dtProductGroup);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.ProdID, P.FundID, F.FundName, '' AS FundDesc, M.CharStarDate,M.CharEndDate, ");
                sqlFilter.Append("M.DebtMaxExpo,M.DebtMinExpo,M.EquiMaxExpo,M.EquiMinExpo,M.MoneMarkMaxExpo,M.MoneMarkMinExpo,M.Charges,M.Unit ");
                sqlFilter.Append("FROM ((UXFundMast F INNER JOIN UXProdFundMapp P ON F.FundID = P.FundID) ");
                // Today's date, written with the invariant culture as an Access # literal, keeps
                // only charge rows whose period contains today. Because this test sits inside the
                // left-joined derived table, funds without current charges still appear, with null
                // charge columns.
                sqlFilter.Append("LEFT JOIN [SELECT * FROM UXFundManaChar WHERE #" + DateTime.Today.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# ");
                sqlFilter.Append("BETWEEN CharStarDate AND CharEndDate]. AS M ON (P.FundID = M.FundID AND P.ProdID = M.ProdID))");
                sqlFilter.Append(prodInString);
                dtFundData = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "FundData");
                dsFactSheetData.Tables.Add(dtFundData);

                sqlFilter.Length = 0;


                sqlFilter.Append(" SELECT P.ProdID, P.Mode, P.MiniPrem, P.MaxiPrem, M.ListFielText");
                // Mode codes get their display text from the combo items listed under 'Premium
                // Modes', matched on BounColuText = Mode. A mode with no such item is dropped by
                // the inner join.
                sqlFilter.Append(" FROM ( [SELECT A.BounColuText, A.ListFielText,A.Sequence ");
                sqlFilter.Append(" FROM SXCombMast AS B INNER JOIN SXCombDeta AS A ON B.CombID = A.CombID");
                sqlFilter.Append(" WHERE B.CombDesc = 'Premium Modes']. AS M INNER JOIN UXProdPremLimi AS P ON M.BounColuText = P.Mode)");



                // Sorted by product and then by the combo item Sequence, so each product's modes
                // follow the combo order.
                sqlFilter.Append(prodInString +" ORDER BY P.ProdId,M.Sequence");
                dtPremModesData = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "PremModesData");
                dsFactSheetData.Tables.Add(dtPremModesData);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.AddiInfoID, P.ProdID, P.ColuName, P.DataType, P.MaxValu ");
                sqlFilter.Append("FROM UXProdAddiInfo P");
                sqlFilter.Append(prodInString);
                dtProdAddiInfoData = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "ProdAddiInfoData");
                dsFactSheetData.Tables.Add(dtProdAddiInfoData);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.ProdID, P.RideID, R.RideShorName, R.RideName ");
                sqlFilter.Append("FROM (UXRideMast AS R INNER JOIN UXProdRideMapp AS P ON R.RideID = P.RideID)");
                sqlFilter.Append(prodInString);
                dtRiderData = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "RiderData");
                dsFactSheetData.Tables.Add(dtRiderData);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.ProdID,CharStarDate,CharEndDate,PremFrom,PremTo, TermFrom,TermTo,PPTFrom,PPTTo,");
                sqlFilter.Append("PoliYearFrom,PoliYearTo,P.Mode,P.PaymMode,AlloChar,Unit ");
                sqlFilter.Append("FROM ((UXPremAllocChar P INNER JOIN UXProdMast PR ON P.ProdID = PR.ProdID)");
                sqlFilter.Append("INNER JOIN UXInsuMast I ON PR.InsuID = I.InsuID) ");
                sqlFilter.Append(prodInString);
                // Here the current-period test is in WHERE, unlike the fund query, so only charge
                // rows in effect today come back. The two charge queries below follow the same
                // rule.
                sqlFilter.Append(" WHERE #" + DateTime.Today.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# BETWEEN P.CharStarDate AND P.CharEndDate");
                dtPremiumAllocationCharges = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "PremiumAllocationCharges");
                dsFactSheetData.Tables.Add(dtPremiumAllocationCharges);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.ProdID,CharStarDate,CharEndDate,P.Mode,P.PaymMode,SumFrom,SumTo,PremFrom,PremTo,");
                sqlFilter.Append("InitCharFromMont,InitCharToMont,InitChar,InitCharUnit,IncrMode,IncrRate,IncrUnit,NotExceTo ");
                sqlFilter.Append("FROM ((UXPoliAdmiChar As P INNER JOIN UXProdMast AS PR ON P.ProdID = PR.ProdID)");
                sqlFilter.Append("INNER JOIN UXInsuMast I ON PR.InsuID = I.InsuID) ");
                sqlFilter.Append(prodInString);
                sqlFilter.Append(" WHERE #" + DateTime.Today.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# BETWEEN P.CharStarDate AND P.CharEndDate");
                DataTable dtPolicyAdminCharges = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "PolicyAdminCharges");
                dsFactSheetData.Tables.Add(dtPolicyAdminCharges);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.ProdID,CharStarDate,CharEndDate,Age,P.PaymMode,MaleChar,FemaChar,");
                sqlFilter.Append("SumAtRisk,Unit ");
                sqlFilter.Append("FROM ((UXMortChar P INNER JOIN UXProdMast PR ON P.ProdID = PR.ProdID)");
                sqlFilter.Append("INNER JOIN UXInsuMast I ON PR.InsuID = I.InsuID) ");
                // Mortality rows are further limited to Remark 'A'. prodInString sits before WHERE
                // so the conditions can follow it.
                sqlFilter.Append(prodInString + " WHERE P.Remark = 'A'");

                sqlFilter.Append(" AND #" + DateTime.Today.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# BETWEEN P.CharStarDate AND P.CharEndDate");
                DataTable dtMortalityCharges = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "MortalityCharges");
                dsFactSheetData.Tables.Add(dtMortalityCharges);

                sqlFilter.Length = 0;
                sqlFilter.Append("SELECT P.CashFlowRuleId, P.CashFlowRuleName, P.ProdId ");
                sqlFilter.Append("FROM SXProdCashFlowMast P " + prodInString);
                // This rule list is not added to the DataSet; it only drives the loop below.
                dtCashFlowRuleID = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "CashFlowRuleID");

                // The output table gets a fixed schema first, so rows from either cash flow source
                // can be imported into it.
                InitializeCashFlowTable(ref cashFlowTable);

                // For each rule, rows from UXProdCashFlowUser are used when any exist for the
                // selected products; otherwise the rule's rows come from UXProdCashFlowMast. The
                // choice is per rule, so one product with user rows keeps the master rows of that
                // rule out for all products.
                foreach (DataRow drCashFlowRuleID in dtCashFlowRuleID.Rows)
                {
                    sqlFilter.Length = 0;
                    // Type and Frequency turn codes into text: CashFlowType 'G' gives Guaranteed
                    // and CashFlowFreq 1 gives Multiple. AppliesTo joins the terms, so FromTerm 5
                    // and ToTerm 10 read as 5:10 year(s).
                    sqlFilter.Append(" SELECT S.CashFlowRuleId, S.CashFlowRuleName, P.CashFlowKey, P.CashFlowDesc, IIf(P.CashFlowType='G','Guaranteed','Non-Guaranteed') AS Type,");
                    sqlFilter.Append(" IIf(CashFlowFreq=1,'Multiple','Single') AS Frequency, CStr(P.FromTerm)+CStr(':')+CStr(P.ToTerm)+' year(s)' AS [AppliesTo],");
                    // For multiple cash flows, When chains the start year, the 'Cashflow Periods'
                    // description for AmouReceFromYearOf, the interval, and the end year with its
                    // description. A zero year or an interval of 1 is left blank, and a leading
                    // 'On' is cut from the end description. Single cash flows get only a space,
                    // the start year and its description.
                    sqlFilter.Append(" IIf(CashFlowFreq=1, CStr(IIf(P.AmouReceFromYear=0,'',CStr(P.AmouReceFromYear)+' year(s) '))+");
                    sqlFilter.Append(" (Select Description From vwSXCombData Where CombDesc = 'Cashflow Periods' and P.AmouReceFromYearOf = int(CombID))+");
                    sqlFilter.Append(" ' and thereafter every '+CStr(IIf(P.Intervals=1,'',P.Intervals))+' year till '+IIf(CStr(P.AmouReceUptoYear)=0,'',");
                    sqlFilter.Append(" CStr(P.AmouReceUptoYear)+' year(s) ')+(Select IIF( trim(Left(Description,2)) ='On',Right(Description, len(Description)-2)  , Description)");
                    sqlFilter.Append(" From vwSXCombData Where  CombDesc = 'Cashflow Periods' and P.AmouReceUptoYearOf = int(CombID)),' '+");
                    sqlFilter.Append(" CStr(CStr(IIf(P.AmouReceFromYear=0,'',CStr(P.AmouReceFromYear)+' year(s) ')))+");
                    sqlFilter.Append(" (Select Description From vwSXCombData Where CombDesc = 'Cashflow Periods'  and ");
                    // HowMuch is AmtExpePer, blank when zero, followed by the 'Cashflow Amount'
                    // description for AmtExpePerof and ' (Compounding)' when IsComp is true.
                    sqlFilter.Append(" P.AmouReceFromYearOf = int(CombID))) AS [When], CStr(IIf(P.AmtExpePer=0,'',P.AmtExpePer))+");
                    sqlFilter.Append(" (Select Description From vwSXCombData Where CombDesc = 'Cashflow Amount' and");
                    sqlFilter.Append(" P.AmtExpePerof = int(CombID))+CStr(IIf(IsComp=True,' (Compounding)','')) AS [HowMuch],");
                    sqlFilter.Append(" P.AmouReceFromYear, P.AmouReceFromYearOf, CStr(P.AmouReceUptoYear) AS AmouReceUptoYear, P.AmouReceUptoYearOf,");
                    sqlFilter.Append(" P.FromTerm, P.ToTerm, P.AmtExpePer, P.ProdID, P.Source");
                    sqlFilter.Append(" FROM (SXProdCashFlowMast S INNER JOIN UXProdCashFlowUser P ON S.CashFlowRuleId=P.CashFlowRuleId)");
                    sqlFilter.Append(prodInString);
                    // Restricts the rows to the rule of the current loop pass.
                    sqlFilter.Append(" WHERE S.CashFlowRuleId = " + drCashFlowRuleID["CashFlowRuleId"]);
                    dtCashFlowData = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "UserCashFlowData");
                    if (dtCashFlowData.Rows.Count > 0)
                    {
                            foreach (DataRow dr in dtCashFlowData.Rows)
                            {
                                // ImportRow copies the values into the cashFlowTable columns of
                                // the same names.
                                cashFlowTable.ImportRow(dr);
                            }
                    }
                    else
                    {
                            // The fallback text is identical except that P is UXProdCashFlowMast,
                            // so both sources fill the same columns.
                            sqlFilter.Length = 0;
                            sqlFilter.Append(" SELECT S.CashFlowRuleId, S.CashFlowRuleName, P.CashFlowKey, P.CashFlowDesc, IIf(P.CashFlowType='G','Guaranteed','Non-Guaranteed') AS Type,");
                            sqlFilter.Append(" IIf(CashFlowFreq=1,'Multiple','Single') AS Frequency, CStr(P.FromTerm)+CStr(':')+CStr(P.ToTerm)+' year(s)' AS [AppliesTo],");
                            sqlFilter.Append(" IIf(CashFlowFreq=1, CStr(IIf(P.AmouReceFromYear=0,'',CStr(P.AmouReceFromYear)+' year(s) '))+");
                            sqlFilter.Append(" (Select Description From vwSXCombData Where CombDesc = 'Cashflow Periods' and P.AmouReceFromYearOf = int(CombID))+");
                            sqlFilter.Append(" ' and thereafter every '+CStr(IIf(P.Intervals=1,'',P.Intervals))+' year till '+IIf(CStr(P.AmouReceUptoYear)=0,'',");
                            sqlFilter.Append(" CStr(P.AmouReceUptoYear)+' year(s) ')+(Select IIF( trim(Left(Description,2)) ='On',Right(Description, len(Description)-2)  , Description)");
                            sqlFilter.Append(" From vwSXCombData Where  CombDesc = 'Cashflow Periods' and P.AmouReceUptoYearOf = int(CombID)),' '+");
                            sqlFilter.Append(" CStr(CStr(IIf(P.AmouReceFromYear=0,'',CStr(P.AmouReceFromYear)+' year(s) ')))+");
                            sqlFilter.Append(" (Select Description From vwSXCombData Where CombDesc = 'Cashflow Periods'  and ");
                            sqlFilter.Append(" P.AmouReceFromYearOf = int(CombID))) AS [When], CStr(IIf(P.AmtExpePer=0,'',P.AmtExpePer))+");
                            sqlFilter.Append(" (Select Description From vwSXCombData Where CombDesc = 'Cashflow Amount' and");
                            sqlFilter.Append(" P.AmtExpePerof = int(CombID))+CStr(IIf(IsComp=True,' (Compounding)','')) AS [HowMuch],");
                            sqlFilter.Append(" P.AmouReceFromYear, P.AmouReceFromYearOf, CStr(P.AmouReceUptoYear) AS AmouReceUptoYear, P.AmouReceUptoYearOf,");
                            sqlFilter.Append(" P.FromTerm, P.ToTerm, P.AmtExpePer, P.ProdID, P.Source");
                            sqlFilter.Append(" FROM (SXProdCashFlowMast S INNER JOIN UXProdCashFlowMast P ON S.CashFlowRuleId=P.CashFlowRuleId)");
                            sqlFilter.Append(prodInString);
                            sqlFilter.Append(" WHERE S.CashFlowRuleId = " + drCashFlowRuleID["CashFlowRuleId"]);
                            dtCashFlowData = dataLib.GetDataTable(dbConnection, sqlFilter.ToString(), "DWTCashFlowData");

                        foreach (DataRow dr in dtCashFlowData.Rows)
                            {
                                cashFlowTable.ImportRow(dr);
                            }
                    }

                }

                // Added last; it has no rows when no cash flow rule matched the selected products.
                dsFactSheetData.Tables.Add(cashFlowTable);
            }
            catch (System.Data.OleDb.OleDbException oledbEx)
            {
                // OleDbException derives from SystemException, so it is caught first to get its
                // own message. Both catches wrap the original as the inner exception, and other
                // exceptions pass through.
                throw new Bralerio.AppServices.Exception.Exception("Oledb EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.ProductFactSheet.ProcessReportData() " + oledbEx.Message, oledbEx);
            }
            catch (System.SystemException ex)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.ProductFactSheet.ProcessReportData() " + ex.Message, ex);
            }
            finally
            {
                dataLib = null;
                commonLib = null;
                dtCashFlowRuleID = null;
                dtCashFlowData = null;
            }

            // returns filtered data
            return dsFactSheetData;
        }

        /// <summary>
        /// Fills the caller's variable through ref with a new table named CashFlowData. Its column
        /// names match the aliases of both cash flow queries, so ImportRow can fill them.
        /// </summary>
        private void InitializeCashFlowTable(ref DataTable cashFlowTable)
        {
            cashFlowTable = new DataTable("CashFlowData");
            cashFlowTable.Columns.Add("CashFlowRuleId", typeof(int));
            cashFlowTable.Columns.Add("CashFlowRuleName", typeof(string));
            cashFlowTable.Columns.Add("CashFlowKey", typeof(int));
            cashFlowTable.Columns.Add("CashFlowDesc", typeof(string));
            cashFlowTable.Columns.Add("Type", typeof(string));
            cashFlowTable.Columns.Add("Frequency", typeof(string));
            cashFlowTable.Columns.Add("AppliesTo", typeof(string));
            cashFlowTable.Columns.Add("When", typeof(string));
            cashFlowTable.Columns.Add("HowMuch", typeof(string));
            cashFlowTable.Columns.Add("AmouReceFromYear", typeof(byte));
            cashFlowTable.Columns.Add("AmouReceFromYearOf", typeof(byte));
            cashFlowTable.Columns.Add("AmouReceUptoYear", typeof(byte));
            cashFlowTable.Columns.Add("AmouReceUptoYearOf", typeof(byte));
            cashFlowTable.Columns.Add("FromTerm", typeof(byte));
            cashFlowTable.Columns.Add("ToTerm", typeof(byte));
            cashFlowTable.Columns.Add("AmtExpePer", typeof(float));
            cashFlowTable.Columns.Add("ProdID", typeof(int));
            cashFlowTable.Columns.Add("Source", typeof(string));
        }

        /// <summary>
        /// Deletes any earlier decrypted copy of each brochure, then decrypts the brochure from
        /// brochurePath into decryptedPath under the same file name.
        /// </summary>
        private void DecryptBrochureToView(DataRow[] selectedBrochures, string brochurePath, string decryptedPath)
        {
            string encryptedFile = "";
            string decryptedFile = "";
            SecurityMI objEncDec = null;
            try
            {
                // One SecurityMI instance serves every brochure in the loop.
                objEncDec = new SecurityMI();

                // A trailing directory separator is added so that plain concatenation with
                // BrocName gives a valid file path.
                if (!brochurePath.EndsWith(System.IO.Path.DirectorySeparatorChar))
                    brochurePath = brochurePath + System.IO.Path.DirectorySeparatorChar;
                if (!decryptedPath.EndsWith(System.IO.Path.DirectorySeparatorChar))
                    decryptedPath = decryptedPath + System.IO.Path.DirectorySeparatorChar;

                foreach (DataRow drBroc in selectedBrochures)
                {
                    // Source and target share the BrocName file name and differ only in folder.
                    // Any copy already at the target is removed before decrypting.
                    decryptedFile = decryptedPath + drBroc["BrocName"];
                    if (System.IO.File.Exists(decryptedFile))
                        System.IO.File.Delete(decryptedFile);

                    encryptedFile = brochurePath + drBroc["BrocName"];

                    objEncDec.DecryptFile256(KEY, encryptedFile, decryptedFile);
                }
            }
            catch
            {
                // Rethrows unchanged; ProcessReportData's catch blocks decide how it is wrapped.
                throw;
            }
            finally
            {
                objEncDec = null;

            }
        }
    }
}
