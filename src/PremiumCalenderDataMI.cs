/*
 * Builds the premium calendar report data for one financial year. Filter views and flags are read
 * from ProcessParameters, and the branch, sales channel, insurer and customer selections are
 * copied into temp tables in the TempDBPath database. Those temp tables are joined into an Access
 * SQL query over policies and their premium schedule. That MI result is the first table of the
 * returned DataSet. When bShowLicData is still set after the filter checks, a second query over
 * vwLicPolicyDetails adds a VMPro table with the same column names and order, and the selected
 * agencies are split between the two queries by their Application value.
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
    class PremiumCalenderDataMI
    {

        /// <summary>
        /// Created at the start of each ProcessReportData call and set back to null in its finally
        /// block, so it holds a value only while a call runs.
        /// </summary>
        private CommonLibMI commonLibAccessDAL;
        /// <summary>
        /// Supplies the connection and runs every query. ProcessReportData calls GetConnection on
        /// it first, so it must have been set by the DataLib constructor.
        /// </summary>
        Bralerio.Shared.DataAccess.DataLib datalib = null;
        #region Constructor

        internal PremiumCalenderDataMI()
        {
        }

        internal PremiumCalenderDataMI(Bralerio.Shared.DataAccess.DataLib dataLibrary)
        {
            datalib = dataLibrary;
        }

        #endregion

        /// <summary>
        /// Runs in a fixed order: read the parameters, build the agency lists, create the temp
        /// tables with their joins and bShowLicData checks, run the MI query, then the optional
        /// VMPro query. Each temp table exists before the query text that names it runs.
        /// </summary>
        internal DataSet ProcessReportData(Bralerio.Shared.Report.ProcessParameters processParameters)
        {
            // declare Data Table & View to store temp data
            System.Data.DataSet dsPremCalenData;
            System.Data.DataTable tmMIDataTable = null;
            System.Data.DataTable tmVMProDataTable = null;
            System.Data.DataTable tmCustomerGroupTable = null;
            System.Data.DataView tmAgencyView = null;
            System.Data.DataView tmBranchView = null;
            System.Data.DataView tmSaleChannelView = null;
            System.Data.DataView tmInsurerView = null;
            System.Data.DataView tmCustomerGrpView = null;
            System.Data.DataView tmPolicyholderView = null;

            // Params to create temp tables.
            string tempFolderPath = "";
            string cmBranchTableName = "";
            string cmSalesChannelTableName = "";
            string tmCustSummTableName = "";
            string tmInsuranceCompTableName = "";
            bool isCustomerFiltered = false;
            bool iSMembIncl = false;

            string tagencies = "";
            string vTAgencies = "";
            string tmpStatus = "";
            // Starts as the ShowLicData parameter and can be cleared by the branch, sales channel
            // and insurer checks. It decides whether the VMPro query runs and whether the agency
            // split can empty a query.
            bool bShowLicData = false;
            bool bShowLapsed = false;
            System.Text.StringBuilder sqlFilter = new System.Text.StringBuilder();
            System.Text.StringBuilder cmTableJoins = new System.Text.StringBuilder();
            // Collects the optional INNER JOIN clauses. cmTableJoins gets one opening parenthesis
            // per clause, and each clause ends with its closing one, since Access SQL needs every
            // pair of joined tables wrapped in parentheses.
            System.Text.StringBuilder cmJoinsCondn = new System.Text.StringBuilder();
            IDbConnection dbConnection = null;
            // fetch the filter parameters and generate SqlStatement & Filter Data
            try
            {
                dbConnection = datalib.GetConnection();

                tmAgencyView = (System.Data.DataView)processParameters.Item("TempAgencyTable").Value;
                tmBranchView = (System.Data.DataView)processParameters.Item("TempBranchTable").Value;
                tmSaleChannelView = (System.Data.DataView)processParameters.Item("TempSaleChnlTable").Value;
                tmInsurerView = (System.Data.DataView)processParameters.Item("TempInsurerTable").Value;
                tmCustomerGrpView = (System.Data.DataView)processParameters.Item("TempCustomerGroupTable").Value;
                tmPolicyholderView = (System.Data.DataView)processParameters.Item("TempPolicyHolderTable").Value;

             
                commonLibAccessDAL = new CommonLibMI(datalib);

                tempFolderPath = ConfigurationManager.AppSettings["TempDBPath"];

                iSMembIncl = (bool)processParameters.Item("IncludeRecord").Value;
                bShowLapsed = (bool)processParameters.Item("IncludeLapsed").Value;
                bShowLicData = (bool)processParameters.Item("ShowLicData").Value;

                // Financial year N; the queries below work with the span from 01/Apr/N to
                // 31/Mar/N+1.
                int fiyear = (int)processParameters.Item("FinancialYear").Value;

                // Agencies are split by source system: non-VMPro rows give numeric ids for the MI
                // query, VMPro rows give quoted codes for the VMPro query. The trailing comma of
                // both lists is trimmed after the loop.
                if (tmAgencyView != null && tmAgencyView.Count != 0)
                {
                    for (int indAgency = 0; indAgency < tmAgencyView.Count; indAgency++)
                    {
                        if (tmAgencyView[indAgency].Row["Application"].ToString() != "VMPro")
                        {
                            // Row[1] holds the agency id or code. For example, rows (MI, 12),
                            // (VMPro, A1), (MI, 7) end as tagencies 12,7 and vTAgencies 'A1'. A
                            // non-numeric id in a non-VMPro row makes Convert.ToInt64 throw.
                            tagencies = tagencies + Convert.ToInt64(tmAgencyView[indAgency].Row[1]).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                        }
                        else
                        {
                            vTAgencies = vTAgencies + "'" + tmAgencyView[indAgency].Row[1].ToString().Replace("'", "''") + "',";
                        }
                    }
                    tagencies = tagencies.TrimEnd(',');
                    vTAgencies = vTAgencies.TrimEnd(',');

                }

                if (tmBranchView != null && tmBranchView.Count != 0) //Browse Branch Filter
                {
                    cmBranchTableName = commonLibAccessDAL.CreateTempTable(dbConnection, "[" + tempFolderPath + "].TempSaleChnlBranch", tmBranchView, "LookUpID");
                    //Sale Channel & Branch
                    cmTableJoins.Append("(");
                    cmJoinsCondn.Append(" INNER JOIN [" + tempFolderPath + "].TempSaleChnlBranch as TB ON B.BranID = TB.IDFld)");

                    // While the flag is set, it ends true only if a selected branch has LookUpID
                    // 1. Each other row clears it, and the first match sets it and stops, so
                    // LookUpID values 4 then 1 clear, set, then break.
                    if (bShowLicData)
                    {

                        for (int i = 0; i < tmBranchView.Count; i++)
                        {
                            if (Convert.ToInt16(tmBranchView[i].Row["LookUpID"]) == 1)
                            {
                                bShowLicData = true;
                                break;
                            }
                            else
                                bShowLicData = false;
                        }
                    }

                }

                if (tmSaleChannelView != null && tmSaleChannelView.Count != 0) // Browse Sale Channel Filter
                {
                    cmSalesChannelTableName = commonLibAccessDAL.CreateTempTable(dbConnection, "[" + tempFolderPath + "].TempSalesChannel", tmSaleChannelView, "LookUpID");
                    cmTableJoins.Append("(");
                    cmJoinsCondn.Append(" INNER JOIN [" + tempFolderPath + "].TempSalesChannel as TS ON S.SaleChanID = TS.IDFld)");

                    // Same test on sales channels. It runs only if the branch test left the flag
                    // set, so a false from an earlier test is never undone.
                    if (bShowLicData)
                    {

                        for (int i = 0; i < tmSaleChannelView.Count; i++)
                        {
                            if (Convert.ToInt16(tmSaleChannelView[i].Row["LookUpID"]) == 1)
                            {
                                bShowLicData = true;
                                break;
                            }
                            else
                                bShowLicData = false;
                        }
                    }


                }

                if (tmInsurerView != null && tmInsurerView.Count != 0) // Insurer
                {
                    tmInsuranceCompTableName = commonLibAccessDAL.CreateTempTable(dbConnection, "[" + tempFolderPath + "].TempInsurer", tmInsurerView, "LookUpID");
                    cmTableJoins.Append("(");
                    cmJoinsCondn.Append(" INNER JOIN [" + tempFolderPath + "].TempInsurer as I ON V.InsuID = I.IDFld)");

                    // The insurer test looks for LookUpID 0 instead of 1. With insurer rows 0 and
                    // 5, the first row sets the flag and breaks.
                    if (bShowLicData)
                    {
                        for (int i = 0; i < tmInsurerView.Count; i++)
                        {
                            if (Convert.ToInt16(tmInsurerView[i].Row["LookUpID"]) == 0)
                            {
                                bShowLicData = true;
                                break;
                            }
                            else
                                bShowLicData = false;
                        }
                    }

                }


                // Customer groups and individual policyholders are merged into one member table.
                // Either list alone is enough to add the customer join, and isCustomerFiltered
                // makes the VMPro query reuse the same temp table.
                if ((tmCustomerGrpView != null && tmCustomerGrpView.Count != 0) || (tmPolicyholderView != null && tmPolicyholderView.Count != 0))
                {
                    // Only one of the two views needs rows to reach this call, so the other may be
                    // null or empty here.
                    tmCustomerGroupTable = commonLibAccessDAL.GetGroupMembersTable(tmCustomerGrpView, tmPolicyholderView);

                    tmCustSummTableName = commonLibAccessDAL.CreateTempTable(dbConnection, "[" + tempFolderPath + "].TempCustomer", tmCustomerGroupTable, "MembId");
                    cmTableJoins.Append("(");
                    cmJoinsCondn.Append(" INNER JOIN [" + tempFolderPath + "].TempCustomer as TC ON M.MembId = TC.IDFld)");
                    isCustomerFiltered = true;
                }

                //Product Type Status
                tmpStatus = "3,5,6,7";
                // Codes in tmpStatus are excluded through NOT IN. With both flags false the list
                // becomes 3,5,6,7,8,4; with both true it stays 3,5,6,7.
                if (!(iSMembIncl))
                    tmpStatus = tmpStatus + ",8";
                if (!(bShowLapsed))
                    tmpStatus = tmpStatus + ",4";


                // The Application column marks the source. Column names and order match the VMPro
                // SELECT below, so both tables share one layout.
                sqlFilter.Append("SELECT 'MI' AS Application,H.GrouID, H.GrouCode, H.GrouName,H.ShorName as HeadName,M.ShorName,P.BranShorName as BranchShortname,");
                sqlFilter.Append("H.Addr1,H.Addr2,H.Addr3,H.Addr4,H.City,H.PinCode,H.PersEmai,H.BusiEmai,H.DefaLandLine,H.DefaMobi,");
                sqlFilter.Append("V.InsuID,V.InsuShorName,V.ProdShorName,P.PoliKey,P.PoliNumb,P.CommDate,P.SumAssu,");
                sqlFilter.Append("PS.InstPrem,P.Term,P.PremTerm,PS.PaymMode,P.PremMont,PS.DueDate");
                // The six opening parentheses pair with the closing one after each of the six
                // fixed joins. cmTableJoins adds one more per optional join, appended later from
                // cmJoinsCondn.
                sqlFilter.Append(" FROM ((((((" + cmTableJoins + "UXPolicy AS P INNER JOIN ");

                //Premium Schedule Filter
                sqlFilter.Append(" (SELECT PoliKey,DueDate,PaymMode,InstPrem FROM UXPoliPremSche WHERE DueDate BETWEEN #01/Apr/" + fiyear + "# AND #31/Mar/" + System.Convert.ToString(fiyear + 1) + "#)");

                // PS is a derived table of installments due in the financial year. Each policy
                // therefore gives one row per installment in that span, and no row if it has none
                // there.
                sqlFilter.Append(" PS ON P.PoliKey=PS.PoliKey)");
                sqlFilter.Append(" INNER JOIN UCGrouDeta AS M ON M.MembID = P.MembID)");

                sqlFilter.Append(" INNER JOIN vwBaseGroupAddressTelephone AS H ON H.GrouId=M.GrouId)");

                sqlFilter.Append(" INNER JOIN vwInsuProdPopUp AS V ON P.ProdId = V.ProdId)");
                sqlFilter.Append(" INNER JOIN UCSaleChanMast AS S ON P.SaleChanID = S.SaleChanID)");
                sqlFilter.Append(" INNER JOIN UCBranMast AS B ON S.BranID=B.BranID)");

                sqlFilter.Append((cmJoinsCondn));


                // Each branch ends with WHERE or AND, so the date condition appended next always
                // fits. With bShowLicData set and only VMPro agencies chosen, WHERE 1=0 empties
                // the MI result instead of leaving it unfiltered by agency.
                if (tagencies != "")
                {
                    sqlFilter.Append(" WHERE P.AgenID IN (" + tagencies + ") AND ");
                }
                else if (bShowLicData && tagencies == "" && vTAgencies != "")
                {
                    sqlFilter.Append(" WHERE 1=0 AND ");
                }
                else
                {
                    sqlFilter.Append(" WHERE ");

                }

                //Commencement date Filter
                sqlFilter.Append(" P.CommDate< #01/Apr/" + System.Convert.ToString(fiyear + 1) + "#");

                //Premium Ceasing Date Filter && Status Code Type
                sqlFilter.Append(" And P.PremEndDate>= #01/Apr/" + System.Convert.ToString(fiyear) + "#" + " And P.PaymMode<>'S' And P.PoliStatCode NOT IN (" + tmpStatus + ")");



                // Apart from the agency test, a policy stays when it commenced before 01/Apr/N+1,
                // its premium end date is on or after 01/Apr/N, its payment mode is not 'S', and
                // its status is not in tmpStatus.
                tmMIDataTable = datalib.GetDataTable(dbConnection, sqlFilter.ToString(), "PremCalenData");


                #region Vmpro Data


                //create a new DataSet
                dsPremCalenData = new System.Data.DataSet("REpremCalenDataSet");
                dsPremCalenData.Tables.Add(tmMIDataTable);

                if (bShowLicData)
                {

                    // VMPro statuses are quoted letters. R is appended when iSMembIncl is false
                    // and L when bShowLapsed is false, under the same flags that add 8 and 4 to
                    // the MI list.
                    tmpStatus = "'F','S','M','D'";
                    if (!(iSMembIncl))
                        tmpStatus = tmpStatus + ",'R'";
                    if (!(bShowLapsed))
                        tmpStatus = tmpStatus + ",'L'";

                    sqlFilter.Length = 0;

                    sqlFilter.Append(" SELECT 'VMPro' AS Application,A.GrouID, A.GrouCode, A.GrouName,A.HeadName,A.MembName as ShorName,A.BranShorName as BranchShortname,");
                    sqlFilter.Append("A.HeadAddr1 as Addr1,A.HeadAddr2 as Addr2,A.HeadAddr3 as Addr3,A.HeadAddr4 as Addr4,");
                    sqlFilter.Append("A.HeadCity as City,A.HeadPinCode as PinCode,A.HeadPersEmai as PersEmai,");
                    sqlFilter.Append("A.HeadBusiEmai as BusiEmai,A.HeadDefaLandLine as DefaLandLine,A.HeadDefaMobi as DefaMobi,A.InsuID,");
                    // PoliKey is returned as 0 and FUPDate is renamed DueDate to keep the MI
                    // layout. Only the customer temp table is joined here, so the branch, sales
                    // channel and insurer selections do not filter this query.
                    sqlFilter.Append("A.InsuShorName,A.ProdShorName,0 as PoliKey,A.PoliNumb,A.CommDate,A.SumAssu, ");
                    sqlFilter.Append("A.Premium as InstPrem,A.Term,A.PremTerm,A.PaymMode,A.PremMont,A.FUPDate as [DueDate]");
                    sqlFilter.Append(" FROM vwLicPolicyDetails A ");

                    if (isCustomerFiltered)
                    {
                        sqlFilter.Append(" INNER JOIN [" + tempFolderPath + "].TempCustomer AS C ON A.MembId = C.IDFld");
                    }
                    if (vTAgencies != "")
                    {
                        // Mirrors the MI agency logic: when only MI agencies are chosen, WHERE 1=0
                        // returns no VMPro rows.
                        sqlFilter.Append(" WHERE A.AgencyCd IN (" + vTAgencies + ") AND ");
                    }
                    else if (bShowLicData && tagencies != "" && vTAgencies == "")
                    {
                        sqlFilter.Append(" WHERE 1=0 AND ");
                    }
                    else
                    {
                        sqlFilter.Append(" WHERE ");

                    }


                    //Commencement date Filter
                    sqlFilter.Append(" A.CommDate< #01/Apr/" + System.Convert.ToString(fiyear + 1) + "#");

                    //Premium Ceasing Date Filter && Status Code Type
                    sqlFilter.Append(" And A.PremEndDate>= #01/Apr/" + System.Convert.ToString(fiyear) + "# And A.PaymMode <>'O'");
                    // Alongside the same commencement and premium end date span as the MI query,
                    // rows are dropped when their payment mode is 'O' or their status is in
                    // tmpStatus.
                    sqlFilter.Append(" And A.Status NOT IN (" + tmpStatus + ")");

                    tmVMProDataTable = datalib.GetDataTable(dbConnection, sqlFilter.ToString(), "PremCalenDataVmpro");
                    dsPremCalenData.Tables.Add(tmVMProDataTable);

                }

                #endregion
            }
            catch (System.Data.OleDb.OleDbException oledbEx)
            {
                // OleDbException derives from SystemException, so it is caught first to get its
                // own message. Both catches wrap the original as the inner exception, and
                // exceptions outside SystemException pass through unwrapped.
                throw new Bralerio.AppServices.Exception.Exception("OleDb EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.PremiumCalenderData.ProcessReportData() " + oledbEx.Message, oledbEx);
            }
            catch (System.SystemException ex)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MI.PremiumCalenderData.ProcessReportData() " + ex.Message, ex);
            }
            finally
            {
                commonLibAccessDAL = null;
                tmPolicyholderView = null;
                tmAgencyView = null;
                tmBranchView = null;
                tmSaleChannelView = null;
                tmCustomerGrpView = null;
                tmInsurerView = null;
                sqlFilter = null;
            }

            // returns filtered data
            return dsPremCalenData;
        }

    }

}
