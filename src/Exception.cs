namespace Bralerio.AppServices.Exception
{
    /// <summary>
    /// The application exception that the data access classes wrap OleDb and system errors in.
    /// </summary>
    public class Exception : System.ApplicationException
    {
        public Exception(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
