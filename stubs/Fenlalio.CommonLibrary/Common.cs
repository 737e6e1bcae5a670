// Stand-in for the maker's shared library (Fenlalio.CommonLibrary), which can't be had: called members only.
using System;
using System.Text;

namespace Fenlalio.CommonLibrary.Common
{
    public enum ApplicationNamesEnum
    {
        FenlalioCore_Services
    }

    public class SessionInfo
    {
        public string ResponsibleUser { get; set; }
        public string LoggedCompanyCode { get; set; }
        public string CultureCode { get; set; }
    }

    public class ApplicationInfo
    {
        public ApplicationNamesEnum ClientApplicationName { get; set; }
        public DateTime ClientApplicationDateTime { get; set; }
    }

    public class ProcessInfo
    {
    }

    public static class ExceptionExtensions
    {
        public static string GetAllMessagesAndStackTrace(this Exception exception)
        {
            var text = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
                text.AppendLine(current.Message);
            return text.Append(exception.StackTrace).ToString();
        }
    }
}
