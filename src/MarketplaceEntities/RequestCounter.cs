using System.Collections.Generic;
using AlneDex.Entities.Marketplace.Base;

namespace AlneDex.Entities.Marketplace
{
    public class RequestCounter : Counter
    {
        public long ProcedureRequestCountersId { get => OwnerId; set => OwnerId = value; }

        public static class Repository
        {
            private static readonly CounterTable<RequestCounter> Table = new CounterTable<RequestCounter>("request_counter", "procedure_request_counters_id");

            public static List<RequestCounter> ByProcedureRequestCounters(long procedureRequestId) => Table.ByOwner(procedureRequestId);

            public static void Save(List<RequestCounter> counters) => Table.Save(counters);
        }
    }
}
