using System.Collections.Generic;
using AlneDex.Entities.Marketplace.Base;

namespace AlneDex.Entities.Marketplace
{
    public class OpportunityDossierCounter : Counter
    {
        public long OpportunityDossierCountersId { get => OwnerId; set => OwnerId = value; }

        public static class Repository
        {
            private static readonly CounterTable<OpportunityDossierCounter> Table = new CounterTable<OpportunityDossierCounter>("opportunity_dossier_counter", "opportunity_dossier_counters_id");

            public static List<OpportunityDossierCounter> ByOpportunityDossierCounters(long opportunityDossierId) => Table.ByOwner(opportunityDossierId);

            public static void Save(List<OpportunityDossierCounter> counters) => Table.Save(counters);
        }
    }
}
