using System;

using Bralerio.AppServices.Exception;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Data.OleDb;
using System.Data;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF
{
    /// <summary>
    /// A thin wrapper that hands the premium calendar work to PremiumCalenderDataMI.
    /// </summary>
    public class PremiumCalendarMI : IProcessReportData
    {
        #region Variables
        PremiumCalenderDataMI premiumCalenderData;
        DataLib datalib = null;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes the instance
        /// </summary>
        public PremiumCalendarMI()
        {
        }

        /// <summary>
        /// Initializes the instance with a data library object
        /// </summary>
        /// <param name="dataLibrary"></param>
        public PremiumCalendarMI(DataLib dataLibrary)
        {
            datalib = dataLibrary;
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
            try
            {
                // A new worker is made for each call, and it uses the data library passed to the
                // constructor. With the parameterless constructor, that data library is null.
                premiumCalenderData = new PremiumCalenderDataMI(datalib);
                return premiumCalenderData.ProcessReportData(processParameters);
            }
            catch (Bralerio.AppServices.Exception.Exception ex)
            {
                // Exceptions that are already of the application type are rethrown without being
                // wrapped again. Any other SystemException is wrapped with this method's name.
                throw ex;
            }
            catch (SystemException sysEx)
            {
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM EXCEPTION occured in Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MIREOffice.PremiumDue.ProcessReportData() " + sysEx.Message, sysEx);
            }
        }
        #endregion

    }
}
