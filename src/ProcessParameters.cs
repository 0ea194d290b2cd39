using System.Collections.Generic;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// One named report parameter.
    /// </summary>
    public class ProcessParameter
    {
        public object Value;
    }

    /// <summary>
    /// The named parameters that a report host hands to a report provider.
    /// </summary>
    public class ProcessParameters
    {
        Dictionary<string, ProcessParameter> parameters = new Dictionary<string, ProcessParameter>();

        public void Add(string name, object value)
        {
            parameters[name] = new ProcessParameter { Value = value };
        }

        public ProcessParameter Item(string name)
        {
            return parameters[name];
        }
    }
}
