/*
 * Builds the data set for a comprehensive chart report from an Access database by running a fixed
 * sequence of Jet SQL queries, each loaded into a named table of one DataSet. ProcessReportData
 * first reads report options and filter views from ProcessParameters. It turns agency and policy
 * status selections into IN lists, and copies the branch, sales channel, insurer, group and
 * policyholder views into temp tables in the database named by the TempDBPath setting. Each temp
 * table adds an opening parenthesis and a matching INNER JOIN to shared StringBuilder fragments,
 * which every later query splices around its own joins. When the showLicData flag survives the
 * filter checks, extra queries read the VMPro tables and add or union their rows.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Configuration;   //To Read Value from web.config
using Bralerio.AppServices.Exception;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using System.Text;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF
{
    internal class ComprehensiveChartDataMI
    {
		/// <summary>
		/// Temp-table helper, created from datalib at the start of each ProcessReportData call and
		/// set back to null in that call's finally block.
		/// </summary>
		CommonLibMI commonLibAccessDAL;
		/// <summary>
		/// Source of the connection and of every query; it stays null with the parameterless
		/// constructor, and ProcessReportData then fails at its first use with a
		/// NullReferenceException that is wrapped like any other SystemException.
		/// </summary>
		DataLib datalib = null;
  
        internal ComprehensiveChartDataMI()
        {    
        }

        internal ComprehensiveChartDataMI(DataLib dataLibrary)
        {                        
            datalib = dataLibrary;
        }

       /// <summary>
       /// Returns a DataSet named RECompreChartDataSet whose tables are added in this order:
       /// outputData, CashFlowData, RiderDetails, PremiumCalendarData, PremiumCalendarDataVMPro
       /// (only when showLicData holds), REFundValuationData, RENavHistData and MembGrouMapp.
       /// Because one table is optional, the later tables are best found by name rather than by
       /// position. Any OleDbException or other SystemException is rethrown inside the application
       /// Exception type, with the original kept as the inner exception.
       /// </summary>
       internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSetOutput;
            DataTable dataTableMIProData = null;
            DataTable dataTableREFundValuationData = null;
            DataTable dataTableUniqueFundIDData = null;
            DataTable dataTableRENavHistData = null;
            DataView agncyView = null;
            DataView branView = null;
            DataView salesView = null;
            DataView insurerView = null;
            DataView grouView = null;
            DataView policyholderView = null;
            DataView policyStatusView = null;
            bool includeLapsed = false;
            bool includeRecordTable = false;
            bool showLicData = false;
            bool generateCalenderValue = false;
            // Quoted, comma-separated agency codes matched against the VMPro policies table; each
            // embedded single quote is doubled so the literal stays intact.
            string vmproAgentIDs = "";
            // Numeric agent IDs for the ProLife queries; left empty when no agency view is given,
            // and the agent filter is then skipped.
            string agentIDs = "";
            // Numeric status codes for PoliStatCode; policyFUPStatuses below holds the matching
            // one-letter codes for the VMPro Status column.
            string policyStatuses = "";
            string policyFUPStatuses = "";
            string cashFlowDate = "";
            string tempTableName = "";
            string branchTableName = "";
            string tempDBPath = "";
            string fundIdTableName = "";

            StringBuilder fullySelectSpecialQuery = new StringBuilder();
            StringBuilder selectPremiumCalenderMIProQuery = new StringBuilder();
            // psJoinPart and vmpJoinPart collect one opening parenthesis per active filter.
            // pscJoinPart and vmpsJoinPart collect the matching INNER JOIN clauses, each of which
            // closes one of them. Jet needs this nesting when a FROM clause chains several joins.
            // The two pairs differ only in the aliases they join against: A/SB for the first pair,
            // S/B/I/G/M for the second.
            StringBuilder psJoinPart = new StringBuilder();
            // upJoinPart and ncJoinPart are the same kind of pair for the VMPro policies queries;
            // only the group and policyholder filters fill them.
            StringBuilder upJoinPart = new StringBuilder();
            StringBuilder pscJoinPart = new StringBuilder();
            StringBuilder vmpJoinPart = new StringBuilder();
            StringBuilder vmpsJoinPart = new StringBuilder();
            StringBuilder ncJoinPart = new StringBuilder();
            IDbConnection connection = null;
            DataTable dataTableMemberGroup;
            
            try
            {
                connection = datalib.GetConnection();
                commonLibAccessDAL = new CommonLibMI(datalib);
                // Jet path of the temp database; every temp table below is written as [path].Name
                // so queries on this connection can reach it.
                tempDBPath = System.Configuration.ConfigurationManager.AppSettings["TempDBPath"];

                #region Process parameters

                // A missing value or one of the wrong type makes these casts throw, and the
                // SystemException handler below wraps the error.
                includeLapsed = (bool)processParameters.Item("IncludeLapsed").Value;
                includeRecordTable = (bool)processParameters.Item("IncludeRecord").Value;
                showLicData = (bool)processParameters.Item("ShowLicData").Value;
                generateCalenderValue = (bool)processParameters.Item("GenerateCalendar").Value;
                // Any of these views may be null; each filter block below checks for that before
                // use.
                agncyView = (DataView)processParameters.Item("TempAgencyTable").Value;
                branView = (DataView)processParameters.Item("TempBranchTable").Value;
                salesView = (DataView)processParameters.Item("TempSaleChnlTable").Value;
                insurerView = (DataView)processParameters.Item("TempInsurerTable").Value;
                grouView = (DataView)processParameters.Item("TempCustomerGroupTable").Value;
                policyholderView = (DataView)processParameters.Item("TempPolicyHolderTable").Value;
                policyStatusView = (DataView)processParameters.Item("TempPolicyStatus").Value;                
				// Formatted with the invariant culture as dd/MMM/yyyy, so the month is an English
				// abbreviation and the #...# Jet date literal does not depend on the server
				// culture.
				cashFlowDate = Convert.ToDateTime(processParameters.Item("CashFlowDate").Value).ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                #endregion

                #region Prepare the Agent ,Branch,SalesChannel,Insurer,PolicyHolder,GroupTables and show lapsed and LIC settings as Where Condition

                if (agncyView != null && agncyView.Count != 0)
                {
                    // Rows marked VMPro in the Application column go to the quoted list; all other
                    // rows are parsed as Int64 from column 1, so a non-numeric value there throws.
                    // Example: rows (VMPro, AB1) and (other, 42) give 'AB1' and 42.
                    for (int l = 0; l < agncyView.Count; l++)
                    {
                        if (agncyView[l].Row["Application"].ToString() == "VMPro")
                        {
                            vmproAgentIDs = vmproAgentIDs + "'" + agncyView[l].Row[1].ToString().Replace("'", "''") + "',";
                        }
                        else
                        {
                            agentIDs = agentIDs + Convert.ToInt64(agncyView[l].Row[1], System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                        }
                    }
                    // Removes the trailing comma each loop pass leaves behind.
                    vmproAgentIDs = vmproAgentIDs.TrimEnd(',');
                    agentIDs = agentIDs.TrimEnd(',');
                    // An empty list becomes NULL, so agencies of the other system alone match no policy.
                    if (vmproAgentIDs == "") vmproAgentIDs = "NULL";
                    if (agentIDs == "") agentIDs = "NULL";
                }

                if (branView != null && branView.Count != 0)
                {
                    // Copies the selected branch IDs into a temp table from the LookUpID column;
                    // the joins below compare against its IDFld column.
                    branchTableName = commonLibAccessDAL.CreateTempTable(connection, "[" + tempDBPath + "].TempSaleChnlBranch", branView, "LookUpID");
                    // Example: with branch and sales filters both set, psJoinPart becomes "((" and
                    // pscJoinPart holds two INNER JOINs each ending in ")". The FROM clause then
                    // reads "((base joins) JOIN TB) JOIN TS".
                    psJoinPart.Append("(");
                    pscJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempSaleChnlBranch as TB ON SB.BranID = TB.IDFld)");
                    vmpJoinPart.Append("(");
                    vmpsJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempSaleChnlBranch as TB ON B.BranID = TB.IDFld)");

                    // The loop leaves showLicData true only if some selected branch has LookUpID
                    // 1; otherwise the last row sets it false. The sales and insurer checks below
                    // run only while the flag is still true, so a false result is never undone.
                    if (showLicData)
                    {
                        for (int i = 0; i < branView.Count; i++)
                        {
                            if (Convert.ToInt16(branView[i].Row["LookUpID"]) == 1)
                            {
                                showLicData = true;
                                break;

                            }
                            else
                                showLicData = false;
                        }
                    }
                }

                if (salesView != null && salesView.Count != 0)
                {
                    tempTableName = commonLibAccessDAL.CreateTempTable(connection, "[" + tempDBPath + "].TempSalesChannel", salesView, "LookUpID");
                    psJoinPart.Append("(");
                    pscJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempSalesChannel as TS ON A.SaleChanID = TS.IDFld)");
                    vmpJoinPart.Append("(");
                    vmpsJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempSalesChannel as TS ON S.SaleChanID = TS.IDFld)");

                    // Same narrowing, kept true only if a selected sales channel has LookUpID 1.
                    if (showLicData)
                    {
                        for (int i = 0; i < salesView.Count; i++)
                        {
                            if (Convert.ToInt16(salesView[i].Row["LookUpID"]) == 1)
                            {
                                showLicData = true;
                                break;

                            }
                            else
                                showLicData = false;
                        }
                    }
                }

                if (insurerView != null && insurerView.Count != 0)
                {
                    tempTableName = commonLibAccessDAL.CreateTempTable(connection, "[" + tempDBPath + "].TempInsurer", insurerView, "LookUpID");
                    psJoinPart.Append("(");
                    pscJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempInsurer AS I ON A.InsuID = I.IDFld)");                    
                    vmpJoinPart.Append("(");
                    vmpsJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempInsurer AS TI ON I.InsuID = TI.IDFld)");

                    // Here the flag survives only if a selected insurer has LookUpID 0, not 1.
                    if (showLicData)
                    {
                        for (int i = 0; i < insurerView.Count; i++)
                        {
                            if (Convert.ToInt16(insurerView[i].Row["LookUpID"].ToString()) == 0)
                            {
                                showLicData = true;
                                break;

                            }
                            else
                                showLicData = false;
                        }
                    }
                }

                // The group and policyholder filters are the only ones that also reach the VMPro
                // queries through upJoinPart and ncJoinPart; neither of them touches showLicData.
                if (grouView != null && grouView.Count != 0)
                {
                    tempTableName = commonLibAccessDAL.CreateTempTable(connection, "[" + tempDBPath + "].TempGrouTable", grouView, "GrouID");
                    psJoinPart.Append("(");
                    pscJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempGrouTable as TG ON A.GrouId = TG.IDFld)");
                    vmpJoinPart.Append("(");
                    vmpsJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempGrouTable as TG ON G.GrouId = TG.IDFld)");
                    upJoinPart.Append("(");
                    ncJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempGrouTable AS TG ON A.GrouId = TG.IDFld)");
                }

                if (policyholderView != null && policyholderView.Count != 0)
                {
                    tempTableName = commonLibAccessDAL.CreateTempTable(connection, "[" + tempDBPath + "].TempCustomer", policyholderView, "LookUpId");
                    psJoinPart.Append("(");
                    pscJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempCustomer AS TC ON A.MembId = TC.IDFld)");
                    vmpJoinPart.Append("(");
                    vmpsJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempCustomer AS TC ON M.MembId = TC.IDFld)");
                    upJoinPart.Append("(");
                    ncJoinPart.Append(" INNER JOIN [" + tempDBPath + "].TempCustomer AS TC ON A.MembId = TC.IDFld)");
                    
                }


                // Each selected LookUpID goes into the numeric list, and IDs 1 to 8 also map to a
                // one-letter status code; any other ID gets no letter. Example: IDs 2 and 4 give
                // "2,4," and "'P','L',".
                if (policyStatusView != null)
                {
                    for (int i = 0; i < policyStatusView.Count; i++)
                    {
                        policyStatuses = policyStatuses + Convert.ToInt64(policyStatusView[i]["LookUpID"], System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                        switch (policyStatusView[i]["LookUpID"].ToString())
                        {
                            case "1":
                                policyFUPStatuses += "'I',";
                                break;
                            case "2":
                                policyFUPStatuses += "'P',";
                                break;
                            case "3":
                                policyFUPStatuses += "'F',";
                                break;
                            case "4":
                                policyFUPStatuses += "'L',";
                                break;
                            case "5":
                                policyFUPStatuses += "'S',";
                                break;
                            case "6":
                                policyFUPStatuses += "'M',";
                                break;
                            case "7":
                                policyFUPStatuses += "'D',";
                                break;
                            case "8":
                                policyFUPStatuses += "'R',";
                                break;

                        }

                    }
                    // An empty selection, like a null view, falls back to codes 1 to 7 and their
                    // letters, so code 8 ('R') appears only when chosen explicitly.
                    if (policyStatuses.Length > 0)
                    {
                        // Cutting the last character removes the trailing comma: "2,4," becomes
                        // "2,4".
                        policyStatuses = policyStatuses.Trim().Substring(0, policyStatuses.Length - 1);
                    }
                    else
                        policyStatuses = "1,2,3,4,5,6,7";

                    if (policyFUPStatuses.Length > 0)
                        policyFUPStatuses = policyFUPStatuses.Trim().Substring(0, policyFUPStatuses.Length - 1);
                    else
                        policyFUPStatuses = "'I','P','F','L','S','M','D'";
                }
                else
                {
                    policyStatuses = "1,2,3,4,5,6,7";
                    policyFUPStatuses = "'I','P','F','L','S','M','D'";
                }
                #endregion

                #region Retrive Base Data (ProLife Data)

                // First query returns one row per policy from vwPolicyDetailsComprehensive. It
                // goes through sales channel and branch so the filter joins can test SB and A
                // columns. Jet's & joins strings, so ProdShorName reads "insurer - product".
                fullySelectSpecialQuery.Append("SELECT A.PoliKey, A.PoliNumb, A.MembID,A.MembInde,A.BranShorName as BranchShortname,");
                fullySelectSpecialQuery.Append("( A.InsuShorName & ' - ' & A.ProdShorName) AS ProdShorName, A.InsuShorName, A.GrouID, A.GrouCode,");
                fullySelectSpecialQuery.Append("A.GrouName,A.HeadFullName, A.MembName AS ShorName, A.MembBirtDate AS [BirtDate], A.HeadAddr1 AS [Addr1],");
                fullySelectSpecialQuery.Append("A.HeadAddr2 AS Addr2, A.HeadAddr3 AS Addr3, A.HeadAddr4 AS Addr4,A.HeadCity AS [City],");
                fullySelectSpecialQuery.Append("A.HeadPinCode AS PinCode, A.HeadPersEmai AS [PersEmai], A.HeadBusiEmai AS [BusiEmai],");
                fullySelectSpecialQuery.Append("A.HeadDefaMobi AS DefaMobi, A.CommDate, A.Term, A.PremTerm,");
                fullySelectSpecialQuery.Append("A.PremMont, A.PaymMode,A.InstPrem,A.SumAssu, A.MatuDate,A.PremEndDate, A.Nominee, A.TaxBene,");
                fullySelectSpecialQuery.Append("A.StatusDesc,A.FUPDate,A.TotalPremPaid AS PremPaid, A.VestBonu, A.SurrValu, A.RiskCove, A.LoanAvai,");
                fullySelectSpecialQuery.Append("A.PurcPric,A.AnnuStarDate,A.MiniAnnuEndDate,A.AnnuMode,A.AnnuAmou,A.AnnuRemarks,");
                fullySelectSpecialQuery.Append("A.CommAmou,A.RemiDate,A.ProdTypeCode,A.UnitLink,A.HeadDefaLandLine,A.ProdID");
                // psJoinPart goes straight after FROM so its parentheses enclose the base joins
                // that follow, which pscJoinPart then closes one by one.
                fullySelectSpecialQuery.Append(" FROM " +psJoinPart + " ((vwPolicyDetailsComprehensive AS A ");
                fullySelectSpecialQuery.Append("INNER JOIN UCSaleChanMast AS S ON A.SaleChanID = S.SaleChanID) ");                
                fullySelectSpecialQuery.Append("INNER JOIN UCBranMast AS SB ON S.BranID= SB.BranID)");
                fullySelectSpecialQuery.Append(pscJoinPart);
                fullySelectSpecialQuery.Append(" WHERE A.PoliStatCode IN(" + policyStatuses + ")");

                // agentIDs is empty only when no agency view was given; the value "NULL" still
                // adds the clause and matches no policy.
                if (agentIDs != "") fullySelectSpecialQuery.Append(" AND A.AgenID IN (" + agentIDs + ")");

                dataTableMIProData = datalib.GetDataTable(connection, fullySelectSpecialQuery.ToString(), "outputData");  
                
                //Fill the results into a new DataSet.
                dataSetOutput = new DataSet("RECompreChartDataSet");

                dataSetOutput.Tables.Add(dataTableMIProData);

                // A fresh builder for each query; the join fragments are reused unchanged.
                fullySelectSpecialQuery = new StringBuilder();

                // Cash flows dated on or after cashFlowDate. Jet's datediff with 'yyyy' counts
                // calendar-year boundaries, so Age is a difference of years, not completed years.
                // The amount is copied into Guaranted for type 'G' and into NonGuaranted
                // otherwise, leaving the other column null.
                fullySelectSpecialQuery.Append("SELECT B.CashFlowDate, A.MembName AS ShorName, A.MembBirtDate AS BirtDate,datediff('YYYY',A.MembBirtDate,B.CashFlowDate) AS Age,");
                fullySelectSpecialQuery.Append("A.Groucode, A.PoliKey, A.PoliNumb, IIf(B.CashFlowType='G',B.CashFlowAmou,null) AS Guaranted,IIf(B.CashFlowType<>'G',B.CashFlowAmou,null) AS NonGuaranted, B.CashFlowAmou,B.CashFlowType, B.CashFlowDesc ,A.InsuShorName ");
                fullySelectSpecialQuery.Append(" FROM " + psJoinPart + "(((vwPolicyDetails AS A INNER JOIN UXPoliCashFlow AS B ON A.PoliKey = B.PoliKey)");
                fullySelectSpecialQuery.Append("INNER JOIN UCSaleChanMast AS S ON A.SaleChanID = S.SaleChanID) ");                
                fullySelectSpecialQuery.Append("INNER JOIN UCBranMast AS SB ON S.BranID= SB.BranID)");
                fullySelectSpecialQuery.Append(pscJoinPart);
                fullySelectSpecialQuery.Append(" WHERE B.CashFlowDate>=# "+cashFlowDate+"#");
                fullySelectSpecialQuery.Append(" And A.PoliStatCode IN (" + policyStatuses + ")");

                dataTableMIProData = datalib.GetDataTable(connection, fullySelectSpecialQuery.ToString(), "CashFlowData");
                               
                dataSetOutput.Tables.Add(dataTableMIProData);

                fullySelectSpecialQuery = new StringBuilder();

                // Rider rows per policy: UXPoliRideInfo is joined to UXRideMast for the rider name
                // inside a parenthesized nested join, then to the policy view.
                fullySelectSpecialQuery.Append("Select A.GrouCode,A.MembID, A.GrouID,A.MembInde,P.PoliKey,A.PoliNumb ,R.RideName,P.RideCommDate, P.RideSum,P.RidePrem, P.RideTerm, P.RidePremTerm,P.RideExpiDate ,A.InsuShorName, A.MembName AS ShorName");
                fullySelectSpecialQuery.Append(" FROM " + psJoinPart + "((( vwPolicyDetails AS A  INNER JOIN (UXPoliRideInfo AS P ");
                fullySelectSpecialQuery.Append("INNER JOIN UXRideMast AS R ON P.RideID = R.RideID) ON A.PoliKey = P.PoliKey)");
                fullySelectSpecialQuery.Append("INNER JOIN UCSaleChanMast AS S ON A.SaleChanID = S.SaleChanID) ");                
                fullySelectSpecialQuery.Append("INNER JOIN UCBranMast AS SB ON S.BranID= SB.BranID)");
                fullySelectSpecialQuery.Append(pscJoinPart);

                fullySelectSpecialQuery.Append(" WHERE A.PoliStatCode IN(" + policyStatuses + ")");
                
                dataTableMIProData = datalib.GetDataTable(connection, fullySelectSpecialQuery.ToString(), "RiderDetails");
                
                dataSetOutput.Tables.Add(dataTableMIProData);

                // Include query for populating Premium Calendar data from LIC TYPE or MIPRO Database starts.
                int currYear = System.DateTime.Today.Year;
                // The calendar window runs from 1 April to 31 March, so before April it starts in
                // the previous year. Example: in month 2 of year Y, currYear is Y-1, and due dates
                // from 01/Apr/Y-1 to 31/Mar/Y are taken.
                if (System.DateTime.Today.Month < 4)
                    currYear--;

                fullySelectSpecialQuery = new StringBuilder();

                fullySelectSpecialQuery.Append("SELECT G.GrouID,G.GrouCode,M.MembId,M.ShorName,I.InsuID,I.InsuShorName,");                
                fullySelectSpecialQuery.Append("P.PoliKey,P.PoliNumb,P.CommDate,PS.InstPrem,PS.PaymMode,P.PremMont,P.PremEndDate,PS.DueDate");
                // Policies come from UXPolicy directly, hence vmpJoinPart with its own aliases.
                // The six fixed parentheses match the six joins up to and including the schedule
                // join.
                fullySelectSpecialQuery.Append(" FROM ((((((" + vmpJoinPart + "UXPolicy AS P");
                fullySelectSpecialQuery.Append(" INNER JOIN UCGrouDeta AS M ON M.MembID = P.MembID)");
                fullySelectSpecialQuery.Append(" INNER JOIN UCGrouMast AS G ON G.GrouId = M.GrouId)");
                fullySelectSpecialQuery.Append(" INNER JOIN UXInsuMast AS I ON P.InsuId = I.InsuId)");
                fullySelectSpecialQuery.Append(" INNER JOIN UCSaleChanMast AS S ON P.SaleChanID = S.SaleChanID)");
                fullySelectSpecialQuery.Append(" INNER JOIN UCBranMast AS B ON S.BranID = B.BranID)");
                // The LEFT JOIN keeps policies with no schedule row in the window, and their
                // InstPrem, PaymMode and DueDate come back null. A policy with several due dates
                // in the window yields one row per due date.
                fullySelectSpecialQuery.Append(" LEFT JOIN (SELECT PoliKey,DueDate,PaymMode,InstPrem FROM UXPoliPremSche WHERE DueDate ");
                fullySelectSpecialQuery.Append(" BETWEEN #01/Apr/" + currYear + "# AND #31/Mar/" + Convert.ToString(currYear + 1) + "#)PS ");
                // vmpsJoinPart follows the schedule join's closing parenthesis and closes the
                // openings added by vmpJoinPart.
                fullySelectSpecialQuery.Append(" ON P.PoliKey=PS.PoliKey)" + vmpsJoinPart);

                fullySelectSpecialQuery.Append(" WHERE P.PoliStatCode IN (" + policyStatuses + ")");

                if (agentIDs != "") fullySelectSpecialQuery.Append(" AND P.AgenID IN (" + agentIDs + ")");
                dataTableMIProData = datalib.GetDataTable(connection, fullySelectSpecialQuery.ToString(), "PremiumCalendarData");
                
                dataSetOutput.Tables.Add(dataTableMIProData);

                #region For MI Type Installation also consider VMPro DB Data
                // Reached only when showLicData stayed true. Reads VMPro policies with 0 as InsuID
                // and PoliKey and 'LIC' as insurer, aliased to the same column names as
                // PremiumCalendarData. FUPDate stands in for the due date.
                if (showLicData)
                {
                    selectPremiumCalenderMIProQuery = new StringBuilder();

                    selectPremiumCalenderMIProQuery.Append("SELECT A.GrouID,A.GrouCode,A.MembId,A.ShorName,0 as InsuID,'LIC' As InsuShorName,");
                    selectPremiumCalenderMIProQuery.Append("0 as PoliKey,P.PolicyNo AS PoliNumb,P.ComDate AS CommDate,P.Premium as InstPrem,P.Payment as PaymMode,P.PremMonths as PremMont,P.PremEndDate,P.FUPDate as DueDate");
                    // Members are resolved through a derived table of group detail and group
                    // master, so only the group and policyholder filters apply here.
                    selectPremiumCalenderMIProQuery.Append(" FROM ("+upJoinPart+"policies AS P INNER JOIN ");
                    selectPremiumCalenderMIProQuery.Append(" (SELECT G.GrouId,G.GrouCode,M.MembId,M.ShorName FROM UCGrouDeta AS M");
                    selectPremiumCalenderMIProQuery.Append(" INNER JOIN UCGrouMast AS G ON G.GrouId = M.GrouId) AS A ON P.MembId = A.MembId)" + ncJoinPart);

                    // VMPro status uses the letter codes built from the status selection.
                    selectPremiumCalenderMIProQuery.Append(" WHERE P.Status IN (" + policyFUPStatuses + ")");

                    if (vmproAgentIDs != "") selectPremiumCalenderMIProQuery.Append(" AND P.AgencyCd IN (" + vmproAgentIDs + ")");

                    dataTableMIProData = datalib.GetDataTable(connection, selectPremiumCalenderMIProQuery.ToString(), "PremiumCalendarDataVMPro");
                    
                    dataSetOutput.Tables.Add(dataTableMIProData);

                }
                #endregion

                fullySelectSpecialQuery = new StringBuilder();

                // Fund valuation rows hold units, NAV and transaction date per policy and fund,
                // from vwUlipTranDetails joined to the comprehensive policy view.
                fullySelectSpecialQuery.Append("SELECT F.PoliKey,A.PoliNumb,A.GrouID,A.GrouCode,A.CommDate,F.FundId,F.FundShorName, ");

                fullySelectSpecialQuery.Append("F.CBUnits as Units,F.TranDate, F.NAV,TotalPremPaid ,A.InsuShorName FROM ");
                fullySelectSpecialQuery.Append(psJoinPart + "((((vwUlipTranDetails AS F)");
                fullySelectSpecialQuery.Append("INNER JOIN vwPolicyDetailsComprehensive AS A ON F.PoliKey = A.PoliKey)");
                fullySelectSpecialQuery.Append("INNER JOIN UCSaleChanMast AS S ON A.SaleChanID = S.SaleChanID) ");                
                fullySelectSpecialQuery.Append("INNER JOIN UCBranMast AS SB ON S.BranID= SB.BranID)" + pscJoinPart);

                if (showLicData)
                {
                    // The LIC half maps VMPro fund IDs to UXFundMast FundId through VMProFundID,
                    // puts the VMPro policy number into PoliNumb, and sets PoliKey and
                    // TotalPremPaid to 0. After a UNION, ORDER BY uses output column names; the
                    // single-query branch can order by qualified columns and also TranID.
                    fullySelectSpecialQuery.Append(" UNION ");
                    fullySelectSpecialQuery.Append("SELECT 0 as PoliKey, F.PoliKey AS PoliNumb,A.GrouID,A.FamilyCode as GrouCode,A.ComDate AS CommDate,");
                    fullySelectSpecialQuery.Append("UXFundMast.FundId,UXFundMast.FundShorName,F.Units,F.TranDate, F.NAV,0 as TotalPremPaid ,'LIC' AS InsuShorName FROM ");
                    fullySelectSpecialQuery.Append(upJoinPart + "(((SELECT P.PolicyNo,P.MembId,P.FamilyCode,D.GrouId,P.ComDate FROM policies P ");
                    fullySelectSpecialQuery.Append("INNER JOIN UCGrouDeta D On D.MembId = P.MembId) AS A ");
                    fullySelectSpecialQuery.Append("INNER JOIN vwLicUlipFundWiseUnits AS F ON F.PoliKey = A.PolicyNo )");
                    fullySelectSpecialQuery.Append("INNER JOIN UXFundMast ON F.FundId=UXFundMast.VMProFundID)");
                    fullySelectSpecialQuery.Append(ncJoinPart);
                    fullySelectSpecialQuery.Append(" Order By PoliKey,FundID,TranDate");
                }
                else
                {
                    fullySelectSpecialQuery.Append(" Order By F.PoliKey,F.FundID,F.TranDate,F.TranID");
                }
                
                dataTableREFundValuationData = datalib.GetDataTable(connection, fullySelectSpecialQuery.ToString(), "REFundValuationData");
                
                dataSetOutput.Tables.Add(dataTableREFundValuationData);

                fullySelectSpecialQuery = new StringBuilder();

                // Distinct IDs of funds traded in ProLife ULIP transactions, plus funds traded
                // under VMPro when showLicData holds; UNION also removes duplicates across the two
                // parts.
                fullySelectSpecialQuery.Append("Select Distinct (FundID) from (SELECT D.FundId AS FundID FROM (");
                fullySelectSpecialQuery.Append("UXUlipTran AS T INNER JOIN UXUlipTranDeta AS D ON T.TranID = D.TranID)");
                fullySelectSpecialQuery.Append("INNER JOIN UXPolicy AS A ON T.PoliKey = A.PoliKey)");

                if (showLicData)
                {
                    fullySelectSpecialQuery.Append(" Union ");
                    fullySelectSpecialQuery.Append("Select Distinct (FundID) FROM (");
                    fullySelectSpecialQuery.Append(" SELECT MI.FundID,P.InsuId AS Insurer ");
                    fullySelectSpecialQuery.Append(" FROM (((ULUlipStat AS T INNER JOIN ULUlipTran AS D ON T.PolicyNo = D.PolicyNo ) ");
                    fullySelectSpecialQuery.Append(" INNER JOIN UXFundMast MI ON MI.VMProFundId=D.FundID)");
                    fullySelectSpecialQuery.Append(" INNER JOIN vwLicPolicyDetails AS P ON T.PolicyNo = P.PoliNumb))");
                }
                
                dataTableUniqueFundIDData = datalib.GetDataTable(connection, fullySelectSpecialQuery.ToString(), "UniqueFundIDData");

                // Copies these fund IDs into a temp table keyed by the FundID column.
                fundIdTableName = commonLibAccessDAL.CreateTempTable(connection, "[" + tempDBPath + "].TempFundIdTable", dataTableUniqueFundIDData.DefaultView, "FundID");
                
                #region for new nav as on date
                selectPremiumCalenderMIProQuery = new StringBuilder();

                // Latest NAV per fund dated on or before Jet's Date(). The inner group takes each
                // fund's maximum NavDate, and the join back to UXNAVHist fetches that row's NAV; a
                // fund with two rows on its maximum date returns both. All funds in UXNAVHist are
                // covered, not only those found above.
                selectPremiumCalenderMIProQuery.Append("Select outTable.*  FROM ( ");

                selectPremiumCalenderMIProQuery.Append("Select H.FundID, H.NavDate, H.NAV FROM (( ");
                selectPremiumCalenderMIProQuery.Append("SELECT UXNAVHist.FundID, Max(UXNAVHist.NavDate) AS MaxOfNavDate FROM UXNAVHist ");
                selectPremiumCalenderMIProQuery.Append("WHERE (UXNAVHist.NavDate <= Date()) GROUP BY UXNAVHist.FundID) AS innTable ");
                selectPremiumCalenderMIProQuery.Append("INNER JOIN UXNAVHist AS H  on H.FundID = innTable.FundID and H.NavDate  = innTable.MaxOfNavDate");
                selectPremiumCalenderMIProQuery.Append(")) AS outTable ");

                dataTableRENavHistData = datalib.GetDataTable(connection, selectPremiumCalenderMIProQuery.ToString(), "RENavHistData");
                #endregion

                dataSetOutput.Tables.Add(dataTableRENavHistData);

                #region Member / group wise - Get distinct member ID and GroupID

                // Distinct member-to-group mapping for every member, not narrowed by the report's
                // filters.
                dataTableMemberGroup = datalib.GetDataTable(connection, "SELECT DISTINCT D.MembID, M.GrouID, M.GrouCode FROM UCGrouDeta D INNER JOIN UCGrouMast M ON D.GrouId = M.GrouId",
                    "MembGrouMapp");

                dataSetOutput.Tables.Add(dataTableMemberGroup);

                #endregion

                #endregion
            }
            catch (OleDbException oleEx)
            {
                // OleDbException is caught first because it derives from SystemException; the new
                // message names the method and appends the original message.
                throw new Bralerio.AppServices.Exception.Exception("OleDb EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.ComprehesiveChartData.ProcessReportData() " + oleEx.Message, oleEx);
            }
            catch (SystemException sysEx)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.ComprehesiveChartData.ProcessReportData() " + sysEx.Message, sysEx);
            }
            finally
            {
                // Drops the helper, view and builder references; the DataSet built so far is
                // returned after this block when no exception occurred.
                commonLibAccessDAL = null;
                agncyView = null;
                branView = null;
                salesView = null;
                insurerView = null;
                grouView = null;
                policyholderView = null;
                fullySelectSpecialQuery = null;
                psJoinPart = null;
                pscJoinPart = null;
                upJoinPart = null;
                vmpJoinPart = null;
                vmpsJoinPart = null;
                ncJoinPart = null; 
            }
            return dataSetOutput;
        }
    }
}
