/*
 * Exposes the comprehensive chart report through IProcessReportData: each ProcessReportData call
 * builds a new ComprehensiveChartDataMI with the stored DataLib and returns its DataSet unchanged.
 */
using System.Data;
using System.Configuration;   //To Read Value from web.config
using Bralerio.AppServices.Exception;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.AccessDAL.VMGold.MF
{
    public class ComprehensiveChartMI : IProcessReportData
    {
        ComprehensiveChartDataMI comprehensiveChartData;
        DataLib datalib = null;

        #region Constructors

        /// <summary>
        /// Leaves datalib null, so ProcessReportData then fails inside the worker.
        /// </summary>
        public ComprehensiveChartMI()
        {
        }

        public ComprehensiveChartMI(DataLib dataLibrary)
        {
            datalib = dataLibrary;
        }

        #endregion

        #region IProcessReportData Members

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            comprehensiveChartData = new ComprehensiveChartDataMI(datalib);
            return comprehensiveChartData.ProcessReportData(processParameters);
        }

        #endregion
    }
}
