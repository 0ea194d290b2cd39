/*
 * Builds the data set for a policy fact sheet report by running a series of Access (OLE DB)
 * queries over one connection. The report selections (agency, branch, sales channel, insurer,
 * group members and policies) arrive as DataViews in ProcessParameters. Each non-empty selection
 * is copied into a temp table in the database named by the TempDBPath setting, and becomes a
 * matching pair of an opening parenthesis and a closing INNER JOIN. Every detail query (policy,
 * additional info, riders, cash flow, annuity, premium deposits, ULIP transactions and fund
 * ledger) is wrapped in these joins and shares one WHERE clause. The last step reuses the join
 * builder to limit the latest NAV values to the funds found in the selected ULIP transactions.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data;

using Bralerio.AppServices.Exception;

using Bralerio.Shared.DataAccess;

using Bralerio.Shared.Report;
using RPT = Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF
{
    /// <summary>
    /// Report data source that fills a DataSet with one table per query, in a fixed order, and
    /// returns it to the report layer.
    /// </summary>
    public class PolicyFactSheetMI : IProcessReportData
    {
        #region Variables
        /// <summary>
        /// Supplies the connection and query helpers; only the constructor that takes a DataLib
        /// sets it, and ProcessReportData needs it.
        /// </summary>
        DataLib dataLib;
        /// <summary>
        /// Helper that creates temp tables and merges the group and member selections; it is
        /// recreated on each ProcessReportData call from dataLib.
        /// </summary>
        CommonLibMI commonLib;
       
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes the instance
        /// </summary>
        public PolicyFactSheetMI()
        {
        }

        /// <summary>
        /// Initializes the instance with a data library object
        /// </summary>
        /// <param name="dataLibrary"></param>
        public PolicyFactSheetMI(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        #endregion

        #region Public API

        /// <summary>
        /// The Method will Construct the Datasets with the Selected Data for Reports
        /// </summary>
        /// <param name="processParameters">processParameters as parameter</param>
        /// <returns>DataSet object</returns>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            // Holds every table built below; it is only assigned once the lookup query at the
            // start of the try block has succeeded.
            DataSet parentDataSet;
            IDbConnection connection = null;
            System.Data.DataTable modesDataTable, custOffiAddrTeleDataTable, custResiAddrTeleDataTable, policyDataTable;
            System.Data.DataTable addiInfoDataTable, riderDataTable, cashFlowDataTable, annuityDataTable, premDepoDataTable;
            System.Data.DataTable ulipTransDataTable, reUnitBalDataTable, reFundLedgerTable, reUniqueFundID, reNavHistoryData;

            // Comma-separated agency ids for the IN filter; it stays "" when no agency selection
            // is given, and then no agency condition is added.
            string agencyIn="";
            string sqlQuery;
            // Either empty (no row limit) or " WHERE 1=0 ", which makes every filtered query
            // return no rows; it is appended to each detail query.
            string whereClause = "";
            string branchTableName, saleChnlTableName, insurerTableName, customerTableName, policyTableName, fundIdTableName;
            string tempDBStr;
            DataView tempTableAgencyDataView = null;
            DataView tempTableBranchDataView = null;
            DataView tempTableSaleChnlDataView = null;
            DataView tempTableInsurerDataView = null;
            DataView tempTablePolicyDataView = null;
            DataView tempTableLICPolicyDataView = null;
            DataView tempTableCustomerDataView = null;
            DataView tempTableGroupDataView = null;
            // Gets one "(" for each temp-table filter, so the FROM clause has enough opening
            // parentheses for the extra joins that Access needs nested.
            StringBuilder joinClause = new StringBuilder();
            // Holds the INNER JOINs to the temp tables, each ending in ")" to close one
            // parenthesis from joinClause. For example, branch plus insurer filters give "((" and
            // two joins.
            StringBuilder joinProdClause = new StringBuilder();
            // Only the customer filter is added here; it joins on A.MembId and is passed to the
            // telephone query builders.
            StringBuilder joinCustClause = new StringBuilder();
            StringBuilder sbQuery = new StringBuilder();
            
            try
            {
                // Every query and temp table below uses this one connection, so the temp tables
                // exist for the joins that follow.
                connection = dataLib.GetConnection();
                commonLib = new CommonLibMI(dataLib);

                // The setting is wrapped in brackets as a database prefix, so the temp tables are
                // addressed as [path].TableName in the queries.
                tempDBStr = System.Configuration.ConfigurationManager.AppSettings["TempDBPath"];

                // A selection value that is not a DataView fails this cast, and the resulting
                // exception is wrapped by the SystemException handler below.
                tempTableAgencyDataView = (DataView)processParameters.Item("TempAgencyTable").Value;
                tempTableBranchDataView = (DataView)processParameters.Item("TempBranchTable").Value;
                tempTableSaleChnlDataView = (DataView)processParameters.Item("TempSaleChnlTable").Value;
                tempTableInsurerDataView = (DataView)processParameters.Item("TempInsurerTable").Value;
                tempTablePolicyDataView = (DataView)processParameters.Item("TempPolicyTable").Value;
                tempTableGroupDataView = (DataView)processParameters.Item("TempGroupTable").Value;
                tempTableCustomerDataView = (DataView)processParameters.Item("TempCustomerTable").Value;


                // Agency filtering applies only when the view has rows; without it, agencyIn stays
                // "" and no agency condition is added.
                if (tempTableAgencyDataView != null && tempTableAgencyDataView.Count != 0)
                {
                    for (int i = 0; i < tempTableAgencyDataView.Count; i++)
                    {
           
                        // Rows whose Application column is "VMPro" are skipped, so only the
                        // remaining rows contribute agency ids.
                        if (tempTableAgencyDataView[i].Row["Application"].ToString() != "VMPro")
                        {
                            long agencyId;
                            // The id is read from the second column; values that don't parse as a
                            // long are silently left out of the list.
                            if (long.TryParse(tempTableAgencyDataView[i].Row[1].ToString().Trim(), out agencyId))
                                agencyIn = agencyIn + agencyId.ToString() + ",";
                        }
                    }
                    // Drops the trailing comma, so "12,34," becomes "12,34". If no row parsed,
                    // agencyIn is NULL, so the agency filter matches no policy.
                    if (agencyIn.Length > 0) agencyIn = agencyIn.Trim().Substring(0, agencyIn.Length - 1);
                    else agencyIn = "NULL";
                }
                if (tempTableBranchDataView != null && tempTableBranchDataView.Count != 0)
                {
                    // The selected branch ids are loaded into TempSaleChnlBranch under the key
                    // LookUpID, and the join matches B.BranID to its IDFld column.
                    branchTableName = commonLib.CreateTempTable(connection, "[" + tempDBStr + "].TempSaleChnlBranch", tempTableBranchDataView, "LookUpID");
                    joinClause.Append("(");
                    joinProdClause.Append(" INNER JOIN [" + tempDBStr + "].TempSaleChnlBranch as TB ON B.BranID = TB.IDFld)");
                }
                if (tempTableSaleChnlDataView != null && tempTableSaleChnlDataView.Count != 0)
                {
                    // Sales channel selections filter on S.SaleChanID, so every query that uses
                    // joinProdClause must alias the sales channel master as S.
                    saleChnlTableName = commonLib.CreateTempTable(connection, "[" + tempDBStr + "].TempSalesChannel", tempTableSaleChnlDataView, "LookUpID");
                    joinClause.Append("(");
                    joinProdClause.Append(" INNER JOIN [" + tempDBStr + "].TempSalesChannel as TS ON S.SaleChanID = TS.IDFld)");
                }
                if (tempTableInsurerDataView != null && tempTableInsurerDataView.Count > 0)
                {
                    // Insurer selections join on P.InsuId, so the queries need a policy source
                    // aliased P.
                    insurerTableName = commonLib.CreateTempTable(connection, "[" + tempDBStr + "].TempInsurer", tempTableInsurerDataView, "LookupId");
                    joinClause.Append("(");
                    joinProdClause.Append(" INNER JOIN [" + tempDBStr + "].TempInsurer TI ON P.InsuId = TI.IDFld)");
                }
                // Adding code to Create Group and Member Temp tables
                DataTable dtGroup = commonLib.GetGroupMembersTable(tempTableGroupDataView, tempTableCustomerDataView);
                // The merged group and member rows feed both the policy joins (P.MembId) and the
                // customer telephone joins (A.MembId).
                if (dtGroup != null && dtGroup.Rows.Count > 0)
                {
                    customerTableName = commonLib.CreateTempTable(connection, "[" + tempDBStr + "].TempCustomer", dtGroup, "MembId");
                    joinClause.Append("(");
                    joinProdClause.Append(" INNER JOIN [" + tempDBStr + "].TempCustomer TC ON P.MembId = TC.IDFld)");
                    joinCustClause.Append(" INNER JOIN [" + tempDBStr + "].TempCustomer TC ON A.MembId = TC.IDFld)");
                }

                if (tempTablePolicyDataView != null && tempTablePolicyDataView.Count > 0)
                {          
                    // A composite key, so a policy number is only selected together with its
                    // insurer id.
                    string[] policyInsurerKeys = new string[] { "PolicyNo","InsuId"};
                    policyTableName = commonLib.CreateTempTable(connection, "[" + tempDBStr + "].TempPolicyTable", tempTablePolicyDataView, policyInsurerKeys);

                    joinClause.Append("(");
                    // Matching on both columns keeps a policy number from pulling in another
                    // insurer's policy that has the same number.
                    joinProdClause.Append(" INNER JOIN [" + tempDBStr + "].TempPolicyTable TP ON (P.PoliNumb = TP.[PolicyNo] AND P.InsuId=TP.[InsuId]))");
                }
                else
                {
                    // With no policy selection, this checks whether the other filters match any
                    // policy at all; with no filters, it falls through to the LIC policy check.
                    if (joinClause.Length > 0 && joinProdClause.Length > 0)
                    {
                        sbQuery.Length = 0;
                        // Two opening parentheses cover the sales channel and branch joins, and
                        // joinClause adds one for each temp-table join.
                        sbQuery.Append("SELECT COUNT(P.PoliKey) FROM ((" + joinClause + "UXPolicy P");
                        sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                        sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)" + joinProdClause);

                        // A count of zero sets WHERE 1=0, so all the detail tables come back empty
                        // rather than unfiltered.
                        int NoOfRecords = Convert.ToInt32(dataLib.ExecuteScalar(CommandType.Text, sbQuery.ToString()));
                        if (NoOfRecords < 1)
                            whereClause = " WHERE 1=0 ";
                    }
                    else
                    {
                        // This is read only when no other filter is present. A non-empty LIC
                        // policy selection then empties every filtered query, so none of those
                        // policies appear.
                        tempTableLICPolicyDataView = (DataView)processParameters.Item("TempLICPolicyTable").Value;
                        if (tempTableLICPolicyDataView != null && tempTableLICPolicyDataView.Count > 0)
                        {
                            whereClause = " WHERE 1=0 ";
                        }
                    }
                }
                // The builder is cleared before each query because it is reused for all of them.
                sbQuery.Length = 0;   
                sbQuery.Append("SELECT C.CombDesc, D.ListFielText, D.BounColuText FROM SXCombMast as C");
                sbQuery.Append(" INNER JOIN SXCombDeta as D ON C.CombID = D.CombID");
                // One lookup table holds all display texts (nominee types, statuses, modes and
                // relations), keyed by CombDesc.
                sbQuery.Append(" WHERE C.CombDesc In ('Nominee Types','Policy Status','Premium Modes','Payment Modes','CashFlow Types')");
                sbQuery.Append(" UNION Select 'Nominee Relation' as CombDesc, Relation as ListFielText, RelaId as BounColuText from vwRelations");
                // The lookup table is not filtered by the selection joins, so it always holds the
                // full set of display texts.
                modesDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "AllModesData");

                // The tables are added in the order the queries run, starting with the lookup
                // table.
                parentDataSet = new DataSet("FactSheetDataSet");
                parentDataSet.Tables.Add(modesDataTable);                

                sbQuery.Length = 0;
                // With no member filter, joinCustClause is empty and the builder reads all of
                // UCGrouDeta.
                sqlQuery = BuildCustOffiAddrTeleQry(joinCustClause.ToString(), tempDBStr);
                custOffiAddrTeleDataTable = dataLib.GetDataTable(connection, sqlQuery, "CustOffiAddrTeleTable");
                parentDataSet.Tables.Add(custOffiAddrTeleDataTable);

                sbQuery.Length = 0;
                sqlQuery = BuildCustResiAddrTeleQry(joinCustClause.ToString(), tempDBStr);
                custResiAddrTeleDataTable = dataLib.GetDataTable(connection, sqlQuery, "CustResiAddrTeleTable");
                parentDataSet.Tables.Add(custResiAddrTeleDataTable);

                //Policy Data
                sbQuery.Length = 0;
                // Policy details come from the vwPolicyDetails view, aliased P, so the filter
                // joins on P.InsuId, P.MembId and P.PoliNumb resolve against it.
                sbQuery.Append(" SELECT P.PoliKey, P.PoliNumb,P.InsuId, P.MembID, P.Term, P.PremTerm, P.PaymMode, P.ExtrPrem, P.InstPrem,");
                sbQuery.Append(" P.FUPDate, P.ProdShorName, P.BranShorName, P.SumAssu, P.BasiPrem, P.OwnAgen, P.TaxOnPrem,");
                sbQuery.Append(" P.PoliStatCode,P.GrouId, P.GrouCode, P.GrouName, P.MembFullName, P.MembAddr1, P.MembAddr2, P.MembAddr3,");
                sbQuery.Append(" P.MembAddr4,P.MembCity, P.MembPinCode, P.MembDefaLandLine, P.MembDefaMobi, P.MembBusiEmai, P.MembBirtDate, P.MembSalutation,");
                sbQuery.Append(" P.Nominee, P.NomiType, P.NomiRelaCode, A.AgenShorName as Agency, P.InsuShorName, P.CommDate,");
                // Blank constant columns make the result table carry these columns, even though
                // the query fills no values into them.
                sbQuery.Append(" ' ' AS NomiRelation, ' ' AS Type, ' ' AS PremMode, ' ' AS PolicyStatus, ' ' AS RiderPrem, ");
                sbQuery.Append(" S.ChanShorName,B.BranName, P.CompDate, ' ' as OffiTelePhone,' ' as ResiTelePhone, G.HeadMembID, ");
                sbQuery.Append(" IB.BranFullName,IB.Address1 As BranAddr1,IB.Address2 AS BranAddr2,IB.Address3 AS BranAddr3,IB.Address4 AS BranAddr4,IB.City AS BranCity,IB.TeleNums AS BranTele,IB.EmailID AS BranEmailID");
                
                // Five opening parentheses match the five joins that follow, from the sales
                // channel master to the group master.
                sbQuery.Append(" FROM (((((" + joinClause + "vwPolicyDetails AS P");
                sbQuery.Append(" INNER JOIN UCSaleChanMast AS S ON P.SaleChanID = S.SaleChanID)");
                sbQuery.Append(" INNER JOIN UCBranMast AS B ON B.BranID = S.BranID)");
                sbQuery.Append(" INNER JOIN UXAgenMast AS A ON P.AgenID = A.AgenID)");
                // This is a LEFT JOIN, so a policy whose branch short name has no insurer branch
                // row is still returned, with null branch address fields.
                sbQuery.Append(" LEFT JOIN UXInsuBranMast AS IB ON P.BranShorName = IB.BranName)");
                sbQuery.Append(" INNER JOIN UCGrouMast AS G ON P.GrouID = G.GrouID)" + joinProdClause + whereClause);
                // Only this policy query applies the agency list. For example, agencyIn "12,34"
                // with no WHERE gives " WHERE A.AgenID IN (12,34)", and after WHERE 1=0 it gives "
                // AND A.AgenID IN (12,34)".
                if (agencyIn != "")
                {
                    if (whereClause != "")
                        sbQuery.Append(" AND A.AgenID IN (" + agencyIn + ")");
                    else
                        sbQuery.Append(" WHERE A.AgenID IN (" + agencyIn + ")");
                }
                policyDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "PolicyData");
                parentDataSet.Tables.Add(policyDataTable);

                sbQuery.Length = 0;
                sbQuery.Append("SELECT A.PoliAddiInfoID, P.PoliKey, A.RowID, A.ColuValu, A.ColuName ");
                // Each detail query repeats the sales channel and branch joins, so the temp-table
                // joins on S and B still work.
                sbQuery.Append("FROM (((" + joinClause + "UXPolicy P INNER JOIN UXPoliAddiInfo A ON P.PoliKey=A.PoliKey) ");
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)" + joinProdClause + whereClause);
                
                addiInfoDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "AddiInfoData");
                parentDataSet.Tables.Add(addiInfoDataTable);

                sbQuery.Length = 0;
                sbQuery.Append(" SELECT P.PoliKey,P.PoliNumb,P.InsuId, R.RideName, A.RideCommDate, A.RideSum, A.RidePrem, A.RideTerm,");
                sbQuery.Append(" A.RidePremTerm, A.RideExpiDate FROM ((((" + joinClause + "UXPolicy P INNER JOIN UXPoliRideInfo A ON P.PoliKey=A.PoliKey)");                
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)");
                sbQuery.Append(" INNER JOIN UXRideMast R ON A.RideID = R.RideID)" + joinProdClause + whereClause);
                
                riderDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "RiderData");
                parentDataSet.Tables.Add(riderDataTable);

                sbQuery.Length = 0;
                sbQuery.Append(" SELECT C.PoliKey,P.PoliNumb,P.InsuId, C.CashFlowDate, C.CashFlowDesc,P.MembBirtDate, '' as Age, ");
                // Rows whose CashFlowType is 'G' fill GuaAmount and all others fill NonGuaAmount;
                // the unused column is null in each row.
                sbQuery.Append(" IIf(C.CashFlowType='G',C.CashFlowAmou,null) AS GuaAmount,IIf(C.CashFlowType<>'G',C.CashFlowAmou,null) AS NonGuaAmount ");        
                sbQuery.Append(" FROM (((" + joinClause + "UXPoliCashFlow AS C INNER JOIN vwPolicyDetails AS P ON C.PoliKey = P.PoliKey)");
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)" + joinProdClause + whereClause);
                // The ORDER BY must follow the WHERE clause, so it is appended last.
                sbQuery.Append(" Order By C.CashFlowDate");

                cashFlowDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "CashFlowData");
                parentDataSet.Tables.Add(cashFlowDataTable);

                sbQuery.Length = 0;
                sbQuery.Append(" SELECT P.PoliKey,P.PoliNumb,P.InsuId, A.AnnuStarDate, A.AnnuAmou, A.CommAmou, A.AnnuMode,");
                sbQuery.Append(" A.MiniAnnuEndDate, ' ' AS Mode,A.Remarks FROM (((" + joinClause + "UXPolicy P INNER JOIN UXPoliAnnuInfo A ON P.PoliKey=A.PoliKey)");
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)" + joinProdClause + whereClause);

                annuityDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "AnnuityData");
                parentDataSet.Tables.Add(annuityDataTable);

                sbQuery.Length = 0;
                sbQuery.Append(" SELECT D.PoliKey,P.PoliNumb,P.InsuId, D.DueFrom AS DueDate, D.DateOfPaym, D.NumbOfPrem, D.Premium,");
                sbQuery.Append(" D.LateFees, D.TotaAmou, SX.Description AS PayMode, D.CheqNumb, D.TranNumb");
                sbQuery.Append(" FROM ((((" + joinClause + "UXPremDepo AS D INNER JOIN UXPolicy AS P ON D.PoliKey=P.PoliKey)");
                // The numeric ModeofPaym is converted to text with cStr so it can be compared with
                // SX.CombID, restricted to the payment modes group.
                sbQuery.Append(" INNER JOIN vwSXCombData As SX ON (cStr(D.ModeofPaym) = SX.CombID AND SX.CombDesc='Payment Modes'))");
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)" + joinProdClause + whereClause);
                premDepoDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "PremDepoData");
                parentDataSet.Tables.Add(premDepoDataTable);

                sbQuery.Length = 0;
                // A fixed insurer id filters this query, and the filter joins are not applied, so
                // the result does not depend on the selection.
                sbQuery.Append("SELECT FundID, VMProFundId FROM UXFundMast WHERE InsuID=9");
                DataTable dtVMProMIFundMapp = dataLib.GetDataTable(connection, sbQuery.ToString(), "VMProMIFundMapp");
                parentDataSet.Tables.Add(dtVMProMIFundMapp);
         
                sbQuery.Length = 0;
                sbQuery.Append("SELECT T.TranID, T.TranDate, '' AS TranType, T.TranTypeId, F.FundShorName, TD.NAV, TD.Units,");
                sbQuery.Append(" T.Remarks,P.InsuId,P.PoliNumb, P.PoliKey, F.FundName FROM ((((" + joinClause + "UXPolicy P INNER JOIN UXUlipTran T ON P.PoliKey=T.PoliKey)");
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)");
                // The fund master and transaction detail are joined in a nested group first, then
                // attached to the transaction by TranID.
                sbQuery.Append(" INNER JOIN (UXFundMast AS F INNER JOIN UXUlipTranDeta AS TD ON F.FundID = TD.FundId) ON T.TranID= TD.TranID)" + joinProdClause + whereClause);
                 
                ulipTransDataTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "UlipTransData");
                parentDataSet.Tables.Add(ulipTransDataTable);

                sbQuery.Length = 0;
                // Lists each fund id once from the selected ULIP transactions; this table is also
                // the source of the fund temp table below.
                sbQuery.Append("Select Distinct (FundID) from (SELECT D.FundId as FundID ");
                sbQuery.Append(" FROM ((((" + joinClause + "UXPolicy P INNER JOIN UXUlipTran T ON P.PoliKey=T.PoliKey)");
                sbQuery.Append("INNER JOIN UXUlipTranDeta AS D ON T.TranID = D.TranID ) ");
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                // whereClause follows the derived table's closing parenthesis, so it filters the
                // outer DISTINCT select.
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)" + joinProdClause + ")" + whereClause);
                reUniqueFundID = dataLib.GetDataTable(connection, sbQuery.ToString(), "UniqueFundIDData");
                parentDataSet.Tables.Add(reUniqueFundID);

                sbQuery.Length = 0;
                sbQuery.Append("SELECT P.GrouID, P.GrouName, P.GrouCode, T.PoliKey, P.PoliNumb, P.MembSalutation as Salutation, P.MembFullName as FullName, ");
                sbQuery.Append("P.CommDate, P.ProdID, P.ProdShorName, D.FundId, F.FundShorName, T.TranDate, T.TranTypeId, ");
                // The 0.1 literals give Opening, Debits and Credits a fractional numeric type
                // rather than integer.
                sbQuery.Append("T.TranID, D.NAV, D.Units, D.CBUnits, P.InsuShorName, P.InsuID, 0.1 AS Opening, 0.1 AS Debits, ");
                sbQuery.Append("0.1 AS Credits, '' AS Description, F.FundName FROM ");
                sbQuery.Append("(((((" + joinClause + "UXUlipTran AS T INNER JOIN UXUlipTranDeta AS D ON T.TranID = D.TranID)");
                sbQuery.Append(" INNER JOIN UXFundMast AS F ON D.FundId = F.FundID)");
                sbQuery.Append(" INNER JOIN vwPolicyDetails AS P ON T.PoliKey = P.PoliKey)");
                sbQuery.Append(" INNER JOIN UCSaleChanMast S ON S.SaleChanId=P.SaleChanId)");
                sbQuery.Append(" INNER JOIN UCBranMast B ON B.BranId=S.BranId)" + joinProdClause + whereClause);
                reFundLedgerTable = dataLib.GetDataTable(connection, sbQuery.ToString(), "REFundLedgerTable");
                parentDataSet.Tables.Add(reFundLedgerTable);

                sbQuery.Length = 0;
                // joinProdClause is reused for the fund join, so every query that needs the
                // selection joins must run before this point.
                joinProdClause.Length = 0;
                // The distinct fund ids become the temp table TempFundIdTable, keyed by FundID,
                // which limits the NAV query below to those funds.
                fundIdTableName = commonLib.CreateTempTable(connection, "[" + tempDBStr + "].TempFundIdTable", reUniqueFundID.DefaultView, "FundID");
                joinProdClause.Append(" INNER JOIN [" + tempDBStr + "].TempFundIdTable as C ON outTable.FundID = C.IDFld ");

                sbQuery.Append("Select outTable.*  from (  ");
                sbQuery.Append("Select H.FundID, H.NavDate, H.NAV from ( ");
                // Finds each fund's latest NAV date on or before today. For a fund with NAVs on
                // days 1, 5 and a future day, with today being day 7, day 5 is kept.
                sbQuery.Append("SELECT UXNAVHist.FundID, Max(UXNAVHist.NavDate) AS MaxOfNavDate FROM UXNAVHist ");
                sbQuery.Append("WHERE (UXNAVHist.NavDate <= Date()) GROUP BY UXNAVHist.FundID) as innTable ");
                // Joining back to UXNAVHist on fund and the maximum date fetches the NAV value for
                // that date.
                sbQuery.Append("INNER JOIN UXNAVHist as H  on H.FundID = innTable.FundID and H.NavDate  = innTable.MaxOfNavDate ) as outTable ");
                sbQuery.Append(joinProdClause);

                reNavHistoryData = dataLib.GetDataTable(connection, sbQuery.ToString(), "RENavHistData");
                parentDataSet.Tables.Add(reNavHistoryData);

            }
            catch (OleDbException oleDbEx)
            {
                throw new Bralerio.AppServices.Exception.Exception("Oledb EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.PolicyFactSheet.ProcessReportData() " + oleDbEx.Message, oleDbEx);
            }
            catch (SystemException sysEx)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.PolicyFactSheet.ProcessReportData() " + sysEx.Message, sysEx);
            }
            finally
            {
                // Clearing dataLib leaves the instance without a data library after the first
                // call, so each report run needs a new instance built with a DataLib.
                dataLib = null;
                sbQuery = null;
                tempTableInsurerDataView = null;
                tempTableAgencyDataView = null;
                tempTableBranchDataView = null;
                tempTableSaleChnlDataView = null;
                tempTablePolicyDataView = null;
                tempTableLICPolicyDataView = null;
                tempTableCustomerDataView = null;
                tempTableGroupDataView = null;
                commonLib = null;
            }
            // Reached only when every query succeeded, because each failure is rethrown above.
            return parentDataSet;
        }

        /// <summary>
        /// Builds the SQL query for the telephones of the customers' office addresses
        /// </summary>
        /// <param name="joinClause">as string</param>
        /// <param name="tempDBPath">as string</param>
        /// <returns>string value with SQL Query</returns>
        private string BuildCustOffiAddrTeleQry(string joinClause, string tempDBPath)
        {
            StringBuilder sbQuery = new StringBuilder();
            string queryString;

            try
            {
                // Telephone rows are read from the address-to-telephone mapping, with the member
                // attached through LEFT JOINs, so mappings without a matching member keep null
                // GrouID and MembID.
                sbQuery.Append("SELECT Sub.GrouID,Sub.MembID,B.TeleID,B.TeleNo,B.TeleType,B.Extension,B.IsDefault ");
                sbQuery.Append("FROM (UCAddrTeleMapp C LEFT JOIN UCTeleMast B ON C.TeleID = B.TeleID) LEFT JOIN ");
                // A non-empty clause ends with ")", which closes "(UCGrouDeta"; the ")" added here
                // then closes "(SELECT". The subquery keeps only the selected members' office
                // address ids.
                if (joinClause.Length > 0)
                {
                    sbQuery.Append("(SELECT A.GrouID, A.MembID, A.OffiAddrID ");
                    sbQuery.Append("FROM (UCGrouDeta AS A " + joinClause + ")");
                }
                else
                {
                    sbQuery.Append("UCGrouDeta");
                }
                // The join is made on the office address id, and the rows are sorted by group.
                sbQuery.Append(" AS Sub ON C.AddrID = Sub.OffiAddrID ORDER BY Sub.GrouID");
                queryString = sbQuery.ToString();
            }
            catch (OleDbException oleDbEx)
            {
                throw new Bralerio.AppServices.Exception.Exception("Oledb EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.PolicyFactSheet.BuildCustOffiAddrTeleQry() " + oleDbEx.Message, oleDbEx);
            }
            finally
            {
                sbQuery = null;
            }
            return queryString;
        }

        /// <summary>
        /// Builds the SQL query for the telephones of the customers' residence addresses
        /// </summary>
        /// <param name="joinClause">as string</param>
        /// <param name="tempDBPath">as string</param>
        /// <returns>string value with SQL Query</returns>
        private string BuildCustResiAddrTeleQry(string joinClause, string tempDBPath)
        {
            string queryString;
            StringBuilder sbQuery = new StringBuilder();
            try
            {
                sbQuery.Append("SELECT Sub.GrouID,Sub.MembID,B.TeleID,B.TeleNo,B.TeleType,B.Extension,B.IsDefault ");
                // This is the same structure as the office query, but it joins on the member's
                // residence address id instead.
                sbQuery.Append("FROM (UCAddrTeleMapp C LEFT JOIN UCTeleMast B ON C.TeleID = B.TeleID) LEFT JOIN ");
                if (joinClause.Length > 0)
                {
                    sbQuery.Append("(SELECT A.GrouID, A.MembID, A.ResiAddrID ");
                    // As in the office builder, the clause's trailing ")" and this ")" close the
                    // two parentheses opened by the filtered subquery.
                    sbQuery.Append("FROM (UCGrouDeta AS A " + joinClause + ")");
                }
                else
                {
                    sbQuery.Append("UCGrouDeta");
                }
                // Telephones are attached through ResiAddrID, so only residence address mappings
                // find a member.
                sbQuery.Append(" AS Sub ON C.AddrID = Sub.ResiAddrID ORDER BY Sub.GrouID");
                queryString = sbQuery.ToString();
            }
            catch (OleDbException oleDbEx)
            {
                throw new Bralerio.AppServices.Exception.Exception("Oledb EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.PolicyFactSheet.BuildCustResiAddrTeleQry() " + oleDbEx.Message, oleDbEx);
            }
            finally
            {
                sbQuery = null;
            }
            return queryString;
        }
        #endregion

    }
}
