// Stand-in for the maker's shared library (Fenlalio.CommonLibrary), which can't be had: holds what it is given.
using System;
using Fenlalio.CommonLibrary.Common;

namespace Fenlalio.CommonLibrary.BusinessTransactions
{
    public class BusinessTransaction : IDisposable
    {
        public static bool PersistLog { get; set; }

        private readonly string name;
        private readonly ApplicationInfo applicationInfo;
        private readonly SessionInfo sessionInfo;
        private readonly ProcessInfo processInfo;
        private readonly bool generateTransactionId;

        public BusinessTransaction(string name, ApplicationInfo applicationInfo, SessionInfo sessionInfo, ProcessInfo processInfo, bool generateTransactionId = true)
        {
            this.name = name;
            this.applicationInfo = applicationInfo;
            this.sessionInfo = sessionInfo;
            this.processInfo = processInfo;
            this.generateTransactionId = generateTransactionId;
        }

        public void Dispose()
        {
        }
    }
}
