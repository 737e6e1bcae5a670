using AlneDex.Entities.Marketplace.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenlalio.CommonLibrary.BusinessTransactions;
using Fenlalio.CommonLibrary.Common;
using Fenlalio.CommonLibrary.Entities.Common;
using AlneDex.Entities.Marketplace;
using System.Globalization;
using AlneDex.Entities.Marketplace.Tendering;

namespace AlneDex.Database.Marketplace.Migration.WorkspaceCounters.Creator
{
    /// <summary>
    /// Console migration that backfills missing workspace counters for procedure requests and
    /// opportunity dossiers, one page at a time.
    /// </summary>
    class CreateCounters
    {

        static void Main(string[] args)
        {
            Console.WriteLine("Starting....");

            // Buyer counters run first; a failure there ends only that step, and opportunity
            // counters still run afterwards.
            CreateBuyerWorkspaceCounters();

            CreateOpportunityWorkspaceCounters();

            Console.WriteLine("Finished....");
            // Waits for console input so the output stays visible before the process exits.
            Console.Read();
        }

        /// <summary>
        /// Adds up to three counters per opportunity dossier that has at least one procedure reply.
        /// Existing counter types are never overwritten.
        /// </summary>
        private static void CreateOpportunityWorkspaceCounters()
        {
            long pageSize = 1000;
            long startIndex = 1;
            long endIndex = 1;
            bool moreEntities = true;

            Console.WriteLine($"Started Creating OpportunityWorkspaceCounters");

            while (moreEntities)
            {
                try
                {
                    // This is set on the type, not on bt, so it applies to every business
                    // transaction created afterwards in this process.
                    BusinessTransaction.PersistLog = false;

                    var sessionInfo = new SessionInfo();
                    sessionInfo.ResponsibleUser = "SYSTEM";
                    sessionInfo.LoggedCompanyCode = "Fenlalio";
                    sessionInfo.CultureCode = CultureInfo.CurrentCulture.Name;

                    var applicationInfo = new ApplicationInfo();
                    applicationInfo.ClientApplicationName = ApplicationNamesEnum.FenlalioCore_Services;
                    applicationInfo.ClientApplicationDateTime = DateTime.UtcNow;

                    List<OpportunityDossierCounter> persistList = new List<OpportunityDossierCounter>();

                    // Each page starts where the last one ended. With pageSize 1000 the windows
                    // are 1->1001, then 1001->2001, and so on.
                    startIndex = endIndex;
                    endIndex = startIndex + pageSize;

                    Console.WriteLine($"Start GetOpportunityDossierNotSystemWithInterest{startIndex} ->{endIndex}");

                    var opportunityDossiers = OpportunityDossier.Repository.GetOpportunityDossierNotSystemWithInterest(startIndex, endIndex);

                    // Taken before the page is processed, so the last page is still handled even
                    // when no further page follows.
                    moreEntities = opportunityDossiers.HasMoreEntities;

                    int affectedRows = 0;
                    Console.WriteLine($"Ended GetOpportunityDossierNotSystemWithInterest Results:{opportunityDossiers.Count}");

                    using (BusinessTransaction bt = new BusinessTransaction(typeof(RequestCounter).FullName, applicationInfo, sessionInfo, new ProcessInfo(), generateTransactionId: false))
                    {
                        foreach (var dossier in opportunityDossiers)
                        {
                            var repliesCount = 0;
                            var submittedRepliesCount = 0;
                            var repliesInStateCount = 0;
                            var procedureReplies = ProcedureReply.Repository.GetProcedureReplyStatesByOpportunityUniqueIdentifier(dossier.UniqueIdentifier);

                            // Dossiers with no replies get no counters at all, so zero counts are
                            // never stored.
                            if (procedureReplies != null && procedureReplies.Count > 0)
                            {
                                repliesCount = procedureReplies.Count();
                                submittedRepliesCount = procedureReplies
                                                                                                .Where(r => r.BaseState == ReplyStateEnum.Submitted)
                                                                                                .Count();
                                repliesInStateCount = procedureReplies
                                                                                                .Where(r => (r.BaseState == ReplyStateEnum.NoReplies ||
                                                                                                            r.BaseState == ReplyStateEnum.NoSubmittedReplies ||
                                                                                                            r.BaseState == ReplyStateEnum.NoSubmittedRepliesWithQuestions))
                                                                                                .Count();

                                // affectedRows counts dossiers, not counter rows. One dossier can
                                // add up to three counters.
                                affectedRows = CreateDossierCounters(dossier.Id, repliesCount, submittedRepliesCount, repliesInStateCount, persistList) ? affectedRows + 1 : affectedRows;
                            }
                        }

                        // The whole page is saved in one call, and the log line appears only for
                        // pages that produced counters.
                        if (persistList.Count > 0)
                        {
                            OpportunityDossierCounter.Repository.Save(persistList);
                            Console.WriteLine($"Created OpportunityWorkspaceCounters startIndex: {startIndex}, endIndex: {endIndex}, affectedRows: {affectedRows}");
                        }
                    }

                }

                catch (Exception ex)
                {
                    Console.WriteLine(ex.GetAllMessagesAndStackTrace());
                    // Any exception ends the whole method, so the pages after the failing one are
                    // not processed in this run.
                    return;
                }
            }


            Console.WriteLine($"Finished Creating OpportunityWorkspaceCounters");
        }

        /// <summary>
        /// Adds a RequestRepliesCount counter for each procedure request that has replies and does
        /// not already have one.
        /// </summary>
        private static void CreateBuyerWorkspaceCounters()
        {
            // Uses half the page size of the opportunity step. Windows are 1->501, 501->1001, and
            // so on.
            long pageSize = 500;
            long startIndex = 1;
            long endIndex = 1;
            bool moreEntities = true;

            Console.WriteLine($"Started Creating BuyerWorkspaceCounters");

            while (moreEntities)
            {
                try
                {
                    BusinessTransaction.PersistLog = false;

                    var sessionInfo = new SessionInfo();
                    sessionInfo.ResponsibleUser = "SYSTEM";
                    sessionInfo.LoggedCompanyCode = "Fenlalio";
                    sessionInfo.CultureCode = CultureInfo.CurrentCulture.Name;

                    var applicationInfo = new ApplicationInfo();
                    applicationInfo.ClientApplicationName = ApplicationNamesEnum.FenlalioCore_Services;
                    applicationInfo.ClientApplicationDateTime = DateTime.UtcNow;

                    using (BusinessTransaction bt = new BusinessTransaction(typeof(RequestCounter).FullName, applicationInfo, sessionInfo, new ProcessInfo(), generateTransactionId: false))
                    {
                        List<RequestCounter> persistList = new List<RequestCounter>();

                        startIndex = endIndex;
                        endIndex = startIndex + pageSize;

                        var procedureRequests = ProcedureRequest.Repository.GetProcedureRequestRepliesCount(startIndex, endIndex);

                        // Read before the loop, so a page is still processed even when it is the
                        // last one.
                        moreEntities = procedureRequests.HasMoreEntities;

                        int affectedRows = 0;

                        foreach (var procedureRequest in procedureRequests)
                        {
                            var counters = RequestCounter.Repository.ByProcedureRequestCounters(procedureRequest.Id);

                            // A null counter list skips the request. Checking for an existing
                            // counter makes a rerun add nothing for requests that are already
                            // done.
                            if (counters != null && counters.Exists(c => c.CounterType == CounterTypeEnum.RequestRepliesCount) == false && procedureRequest.RepliesCount > 0)
                            {
                                var requestCounter = new RequestCounter();
                                requestCounter.ProcedureRequestCountersId = procedureRequest.Id;
                                requestCounter.CounterType = CounterTypeEnum.RequestRepliesCount;
                                requestCounter.CounterValue = procedureRequest.RepliesCount;
                                persistList.Add(requestCounter);
                                affectedRows++;
                            }
                        }


                        if (persistList.Count > 0)
                        {
                            RequestCounter.Repository.Save(persistList);
                            Console.WriteLine($"Created BuyerWorkspaceCounters startIndex: {startIndex}, endIndex: {endIndex}, affectedRows: {affectedRows}");
                        }
                    }

                }

                catch (Exception ex)
                {
                    Console.WriteLine(ex.GetAllMessagesAndStackTrace());
                    // The return leaves the loop, so later pages are skipped. Main then moves on
                    // to the opportunity step.
                    return;
                }
            }


            Console.WriteLine($"Finished Creating BuyerWorkspaceCounters");
        }

        /// <summary>
        /// Adds to persistList each counter type that the dossier lacks and whose value is above
        /// zero. It returns true if at least one was added. Each type is checked on its own, so a
        /// dossier that already has some counters gets only the missing ones.
        /// </summary>
        private static bool CreateDossierCounters(long dossierId, int repliesCount, int submittedRepliesCount, int repliesInStateCount, List<OpportunityDossierCounter> persistList)
        {
            bool result = false;
            var counters = OpportunityDossierCounter.Repository.ByOpportunityDossierCounters(dossierId);

            // If the repository returns null, none of the three counters is created.
            if (counters != null && counters.Exists(c => c.CounterType == CounterTypeEnum.SupplierRepliesCount) == false && repliesCount > 0)
            {
                var dossierCounter = new OpportunityDossierCounter();
                dossierCounter.OpportunityDossierCountersId = dossierId;
                dossierCounter.CounterType = CounterTypeEnum.SupplierRepliesCount;
                dossierCounter.CounterValue = repliesCount;
                persistList.Add(dossierCounter);
                result = true;
            }

            if (counters != null && counters.Exists(c => c.CounterType == CounterTypeEnum.SubmittedReplies) == false && submittedRepliesCount > 0)
            {
                var dossierCounter = new OpportunityDossierCounter();
                dossierCounter.OpportunityDossierCountersId = dossierId;
                dossierCounter.CounterType = CounterTypeEnum.SubmittedReplies;
                dossierCounter.CounterValue = submittedRepliesCount;
                persistList.Add(dossierCounter);
                result = true;
            }

            if (counters != null && counters.Exists(c => c.CounterType == CounterTypeEnum.RepliesInState) == false && repliesInStateCount > 0)
            {
                var dossierCounter = new OpportunityDossierCounter();
                dossierCounter.OpportunityDossierCountersId = dossierId;
                dossierCounter.CounterType = CounterTypeEnum.RepliesInState;
                dossierCounter.CounterValue = repliesInStateCount;
                persistList.Add(dossierCounter);
                result = true;
            }

            return result;
        }
    }
}
