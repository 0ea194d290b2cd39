using System.Data;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// A report provider: the report host hands it the parameters and gets back the report data.
    /// </summary>
    public interface IProcessReportData
    {
        DataSet ProcessReportData(ProcessParameters processParameters);
    }
}
