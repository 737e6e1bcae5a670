/*
 * The same counter shape owned by a procedure request, stored in request_counter under
 * procedure_request_counters_id. ProcedureRequestCountersId is only another name for
 * Counter.OwnerId.
 */
using System.Collections.Generic;
using AlneDex.Entities.Marketplace.Base;

namespace AlneDex.Entities.Marketplace
{
    public class RequestCounter : Counter
    {
        public long ProcedureRequestCountersId { get => OwnerId; set => OwnerId = value; }

        public static class Repository
        {
            public static List<RequestCounter> ByProcedureRequestCounters(long procedureRequestId) =>
                ByOwner<RequestCounter>("request_counter", "procedure_request_counters_id", procedureRequestId);

            public static void Save(List<RequestCounter> counters) => Insert("request_counter", counters);
        }
    }
}
