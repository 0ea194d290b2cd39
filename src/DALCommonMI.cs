/*
 * Helpers for the Access data layer that drop a temp table, build a temp table of latest fund NAVs
 * and select the OleDb data source. The four CreateTempNavUpToTable overloads fill in blanks and
 * nulls for their missing arguments and all call CreateTempNAVTable. That method recreates the
 * table in the TempDBPath database and inserts the latest NAV on or before a cutoff for every fund
 * traded in ProLife ULIP transactions. When the VMPro flag was set in the constructor, it adds
 * funds traded in VMPro. Customer and policy filters join TempCustomer and TempPolicy tables that
 * must already exist in the temp database.
 */
using System;
using System.Data;
using System.Configuration;   //To Read Value from XXX.config

using Bralerio.AppServices.Exception;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;  /* CommonLibMI.cs */

namespace Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF
{
    internal class DALCommonMI
    {
        Bralerio.Shared.DataAccess.DataLib dataLib = null;
        /// <summary>
        /// Set only by the two-argument constructor; while it is false, CreateTempNAVTable skips
        /// the VMPro insert.
        /// </summary>
        bool showVMProData = false;

        internal DALCommonMI(Shared.DataAccess.DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        internal DALCommonMI(Shared.DataAccess.DataLib dataLibrary, bool isVMProInstalled)
        {
            dataLib = dataLibrary;
            showVMProData = isVMProInstalled;
        }

		/// <summary>
		/// Deletes the Temp Table if any exists with the given name
		/// </summary>
		/// <param name="conn">connection object</param>
		/// <param name="tempDBPath">temp db path</param>
		/// <param name="tempTableName">name of the table to be dropped</param>
        internal void DropTempTable(IDbConnection conn, string tempDBPath, string tempTableName)
        {
			// Every error is swallowed, not only a missing table, so a drop that fails for another
			// reason shows up as an error from the CREATE TABLE that follows.
			try
			{
                dataLib.ExecuteNonQuery(CommandType.Text, "DROP TABLE [" + tempDBPath + "]." + tempTableName);
			}
			catch
			{
				//Ignore the Error Here. Since, When the Table Doesn't Exists This Error is Thrown
			}
        }
		/// <summary>
		/// creating temp nav upto table
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="newTableName"></param>
		/// <param name="callByMail">true if call by mail and group wise</param>
		/// <param name="navUpToDate"></param>
		/// <param name="groupView"></param>
        internal void CreateTempNavUpToTable(IDbConnection conn, string newTableName, bool callByMail, string navUpToDate, string tranDateUpTo, DataView groupView, bool isGroup)
        {
            try
            {
                // Group variant: isGroup true joins the customer temp table on group ID. With no
                // date range, funds traded before tranDateUpTo (today if blank) are taken.
                CreateTempNAVTable(conn, newTableName, callByMail, navUpToDate, tranDateUpTo, "", "", groupView, null, isGroup);
            }
            catch
            {
                 // A bare throw rethrows with the original stack trace.
                 throw;
			}
        }

        internal void CreateTempNavUpToTable(IDbConnection conn, string newTableName, bool callByMail, string navUpToDate, string tranDateUpTo, DataView customerView)
        {
            try
            {
                // Customer variant: isGroup is false, so callByMail alone decides between group ID
                // and member ID for the join.
                CreateTempNAVTable(conn, newTableName, callByMail, navUpToDate, tranDateUpTo, "", "", customerView, null, false);
            }
            catch
            {
                 throw;
			}
        }

        internal void CreateTempNavUpToTable(IDbConnection conn, string newTableName, bool callByMail, string navUpToDate)
        {
            try
            {
                // No filters and no cutoff are given, so transactions before today decide the
                // funds.
                CreateTempNAVTable(conn, newTableName, callByMail, navUpToDate, "", "", "", null, null, false);
            }
            catch
            {
                 throw;
			}
        }

        internal void CreateTempNavUpToTable(IDbConnection conn, string newTableName, bool callByMail, string navUpToDate, string fromDate, string toDate, DataView policyView)
        {
            try
            {
                // Policy variant: a from/to range replaces the cutoff, and the policy temp table
                // restricts which transactions count.
                CreateTempNAVTable(conn, newTableName, callByMail, navUpToDate, "", fromDate, toDate, null, policyView, false);
            }
            catch
            {
                throw;
            }
        }

        private void CreateTempNAVTable(IDbConnection conn, string newTableName, bool callByMail, string navUpToDate, string tranDateUpTo, string fromDate, string toDate, DataView customerView, DataView policyView, bool isGroup)
        {
            string sQuery = "";
            string sCreateQuery = "";
            string tempDBPath = "";
            string addQuery = "";
            string whereQuery = "";
			int iRowsAffected = 0;

            try
            {
				tempDBPath = System.Configuration.ConfigurationManager.AppSettings["TempDBPath"].ToString();
                // Convert.ToDateTime parses with the current culture, and the result is rewritten
                // as dd/MMM/yyyy for the Jet literal; fromDate and toDate are inserted as given,
                // without this step.
                navUpToDate = Convert.ToDateTime(navUpToDate).ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                if (tranDateUpTo.Trim() == "") 
					 tranDateUpTo = DateTime.Today.ToString("dd/MMM/yyyy", System.Globalization.CultureInfo.InvariantCulture);

				// Dropping first lets CREATE TABLE succeed when a table of that name is left from
				// an earlier run.
				DropTempTable(conn, tempDBPath, newTableName);
                #region Create query
                //Creates a Temp Table in the TempDBName Database which is a MS-Access Database.
				sCreateQuery = "CREATE TABLE [" + tempDBPath + "]." + newTableName + "(" 
                    + " [FUNDID] Long CONSTRAINT PrimaryKey PRIMARY KEY "
					+ ",[NAVDATE] DateTime NOT NULL "							
					+ ", [NAV] Single NULL)";
                #endregion
                // FUNDID is the primary key, so the table can hold at most one row per fund.
                dataLib.ExecuteNonQuery(CommandType.Text, sCreateQuery);

                #region Create the select Query

                // Each filter adds one opening parenthesis to addQuery and a join that closes it
                // to whereQuery, nesting as Jet requires. The customer join uses group ID when
                // isGroup or callByMail is set, else member ID.
                if (customerView != null && customerView.Count > 0)
                {
                    addQuery = "(";

                    if (isGroup)
                    {
                        whereQuery = " INNER JOIN [" + tempDBPath + "].TempCustomer TC ON TC.IDFld = G.GrouID) ";
                    }
                    else
                    {
                        whereQuery = "  INNER JOIN [" + tempDBPath + "].TempCustomer TC ON TC.IDFld = "
                                    + (callByMail ? " G.GrouID) " : " P.MembID) ");
                    }
                }

                if (policyView != null && policyView.Count > 0)
                {
                    addQuery += "(";
                    whereQuery += " INNER JOIN [" + tempDBPath + "].TempPolicy TP ON TP.IDFld = T.PoliKey) ";
                }

                // The first part takes each fund's maximum NavDate up to navUpToDate and joins
                // back for its NAV. The last part keeps only funds in the DISTINCT list of funds
                // transacted on UXPolicy policies under the filters.
                sQuery = " INSERT INTO [" + tempDBPath + "]." + newTableName
                        + " SELECT A.FUNDID, A.NAVDATE, A.NAV"
                        + " FROM (UXNAVHist AS A INNER JOIN"
                        + " (SELECT FundId, MAX(NavDate) AS MaxNavDate "
                        + " FROM  UXNAVHist WHERE NavDate <= #" + navUpToDate + "# GROUP BY FundId) AS B "
                        + " ON (A.FUNDID = B.FundId AND A.NavDate = B.MaxNavDate)) INNER JOIN"
                        + " (SELECT DISTINCT D.FundID FROM"
                        + " (((" + addQuery + "UXUlipTran T INNER JOIN UXUlipTranDeta D ON T.TranId = D.TranId)"
                        + " INNER JOIN UXPolicy P ON T.PoliKey = P.PoliKey) INNER JOIN UCGrouDeta G ON "
                        + " G.MembID = P.MembID) " + whereQuery ;

                // Blank from and to dates give a strict cutoff, transactions before tranDateUpTo;
                // otherwise BETWEEN includes both ends of the range.
                if (fromDate.Trim().Length == 0 && toDate.Trim().Length == 0)
                {
                    sQuery = sQuery + " WHERE T.TranDate < #" + tranDateUpTo + "#";
                }
                else
                {
                    sQuery = sQuery + " WHERE T.TranDate Between #" + fromDate + "# AND #" + toDate + "#";
                }
                sQuery += " ) AS X ON A.FundID = X.FundID";
                #endregion

                #region Execute the query

                //Execute query for Prolife Acess Query.
				iRowsAffected = dataLib.ExecuteNonQuery(CommandType.Text, sQuery);

				// The VMPro pass rebuilds the filters from scratch, joining the policy filter on
				// PolicyNo instead of PoliKey, and inserts into the same table.
				if (showVMProData)
				{
					sQuery = "";
					addQuery = "";
					whereQuery = "";

	                if (customerView != null && customerView.Count > 0)
		            {
                        addQuery = "(";

                        if (isGroup)
                        {
                            whereQuery = " INNER JOIN [" + tempDBPath + "].TempCustomer TC ON TC.IDFld = G.GrouID) ";
                        }
                        else
                        {
                            whereQuery = "  INNER JOIN [" + tempDBPath + "].TempCustomer TC ON TC.IDFld = "
                                        + (callByMail ? " G.GrouID) " : " P.MembID) ");
                        }
			        }
		            
			        if (policyView != null && policyView.Count > 0)
			        {
				        addQuery += "(";
				        whereQuery += " INNER JOIN [" + tempDBPath + "].TempPolicy TP ON TP.IDFld = T.PolicyNo) ";
			        }
                    // Funds come from ULUlipTran, with VMPro fund IDs translated to UXFundMast
                    // FundID through VMProFundId, and policies come from the Policies table.
                    sQuery = " INSERT INTO [" + tempDBPath + "]." + newTableName
                        + " SELECT A.FUNDID, A.NAVDATE, A.NAV"
                        + " FROM (UXNAVHist AS A INNER JOIN"
                        + " (SELECT FundId, MAX(NavDate) AS MaxNavDate "
                        + " FROM UXNAVHist WHERE NavDate <= #" + navUpToDate + "# GROUP BY FundId) AS B "
                        + " ON (A.FUNDID = B.FundId AND A.NavDate = B.MaxNavDate)) INNER JOIN"
                        + " (SELECT DISTINCT F.FundID FROM"
                        + " (((" + addQuery + "ULUlipTran T INNER JOIN UXFundMast F ON T.FundId = F.VMProFundId) INNER JOIN Policies P ON T.PolicyNo = P.PolicyNo)"
                        + " INNER JOIN UCGrouDeta G ON "
                        + " G.MembID = P.MembID) " + whereQuery;

                    if (fromDate.Trim().Length == 0 && toDate.Trim().Length == 0)
                    {
                        sQuery = sQuery + " WHERE T.TranDate < #" + tranDateUpTo + "#";
                    }
                    else
                    {
                        sQuery = sQuery + " WHERE T.TranDate Between #" + fromDate + "# AND #" + toDate + "#";
                    }
                    sQuery += " ) AS X ON A.FundID = X.FundID";

			        //Execute query for VMPro
                    iRowsAffected += dataLib.ExecuteNonQuery(CommandType.Text, sQuery);
				}
                #endregion
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {
                throw;
            }
        }

		/// <summary>
		/// To set the DB ConnectionString at Runtime
		/// </summary>
		/// <param name="gConnection">connection string</param>
		/// <returns>OLEDB Connectionstring</returns>
        internal IDbConnection CreateOleDBConnection(IDbConnection gConnection)
        {
            IDbConnection connection = null;
            try
            {
                // The key is set to VMGSys_OleDB in both branches. With no connection given, it is
                // set before GetConnection so the new connection uses it. With one given, the key
                // still changes for later calls on this DataLib, and the passed connection is
                // returned as is.
                if (gConnection == null)
                {
                    dataLib.DataSourceKey = "VMGSys_OleDB";
                    connection = dataLib.GetConnection();
                }
                else
                {
                    connection = gConnection;
                    dataLib.DataSourceKey = "VMGSys_OleDB";
                }

                return connection;
            }
			catch(System.Data.OleDb.OleDbException)
			{
				throw;
			}
			catch
			{
				throw;
			}
        }	
    }
}
