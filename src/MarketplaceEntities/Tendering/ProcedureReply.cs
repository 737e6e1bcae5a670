/*
 * Lists the base state of every reply whose opportunity_unique_identifier matches the given
 * identifier. Each stored name is parsed into ReplyStateEnum, and a name that is not a member
 * makes Enum.Parse throw. No paging is applied, so all matching rows load at once.
 */
using System;
using AlneDex.Entities.Marketplace.Base;
using Fenlalio.CommonLibrary.Entities.Common;

namespace AlneDex.Entities.Marketplace.Tendering
{
    public enum ReplyStateEnum
    {
        Submitted,
        NoReplies,
        NoSubmittedReplies,
        NoSubmittedRepliesWithQuestions
    }

    public class ProcedureReply
    {
        public ReplyStateEnum BaseState { get; set; }

        public static class Repository
        {
            public static EntityList<ProcedureReply> GetProcedureReplyStatesByOpportunityUniqueIdentifier(Guid opportunityUniqueIdentifier)
            {
                return MarketplaceConnection.Read("SELECT base_state FROM procedure_reply WHERE opportunity_unique_identifier = $1",
                    r => new ProcedureReply { BaseState = Enum.Parse<ReplyStateEnum>(r.GetString(0)) }, opportunityUniqueIdentifier);
            }
        }
    }
}
