/*
 * Pages through all procedure requests by id, with the number of replies each one has. The LEFT
 * JOIN keeps requests that have no replies. Counting the reply's request id rather than rows gives
 * those requests 0 instead of 1.
 */
using AlneDex.Entities.Marketplace.Base;
using Fenlalio.CommonLibrary.Entities.Common;

namespace AlneDex.Entities.Marketplace.Tendering
{
    public class ProcedureRequest
    {
        public long Id { get; set; }
        public long RepliesCount { get; set; }

        public static class Repository
        {
            public static EntityList<ProcedureRequest> GetProcedureRequestRepliesCount(long startIndex, long endIndex)
            {
                return MarketplaceConnection.ReadPage("SELECT p.id, count(r.procedure_request_id) FROM procedure_request p LEFT JOIN procedure_reply r ON r.procedure_request_id = p.id GROUP BY p.id ORDER BY p.id",
                    startIndex, endIndex, r => new ProcedureRequest { Id = r.GetInt64(0), RepliesCount = r.GetInt64(1) });
            }
        }
    }
}
