/*
 * A counter owned by an opportunity dossier. Its id property reads and writes Counter.OwnerId. Its
 * repository reads and bulk-inserts opportunity_dossier_counter rows, keyed by
 * opportunity_dossier_counters_id, through the shared Counter helpers.
 */
using System.Collections.Generic;
using AlneDex.Entities.Marketplace.Base;

namespace AlneDex.Entities.Marketplace
{
    public class OpportunityDossierCounter : Counter
    {
        public long OpportunityDossierCountersId { get => OwnerId; set => OwnerId = value; }

        public static class Repository
        {
            public static List<OpportunityDossierCounter> ByOpportunityDossierCounters(long opportunityDossierId) =>
                ByOwner<OpportunityDossierCounter>("opportunity_dossier_counter", "opportunity_dossier_counters_id", opportunityDossierId);

            public static void Save(List<OpportunityDossierCounter> counters) => Insert("opportunity_dossier_counter", counters);
        }
    }
}
