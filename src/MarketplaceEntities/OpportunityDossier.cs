/*
 * Reads one page of dossiers that are not system and have interest, mapping each row to its id and
 * unique identifier. The query orders on id, so successive ReadPage offsets walk the rows without
 * repeating or skipping any.
 */
using System;
using AlneDex.Entities.Marketplace.Base;
using Fenlalio.CommonLibrary.Entities.Common;

namespace AlneDex.Entities.Marketplace
{
    public class OpportunityDossier
    {
        public long Id { get; set; }
        public Guid UniqueIdentifier { get; set; }

        public static class Repository
        {
            public static EntityList<OpportunityDossier> GetOpportunityDossierNotSystemWithInterest(long startIndex, long endIndex)
            {
                return MarketplaceConnection.ReadPage("SELECT id, unique_identifier FROM opportunity_dossier WHERE NOT is_system AND has_interest ORDER BY id",
                    startIndex, endIndex, r => new OpportunityDossier { Id = r.GetInt64(0), UniqueIdentifier = r.GetGuid(1) });
            }
        }
    }
}
