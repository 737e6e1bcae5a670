/*
 * Each test builds its own PostgreSQL database, runs the program in-process and compares the
 * counter tables or the console text. MarketplaceConnection reads MARKETPLACE_CONNECTION_STRING on
 * every call. So the constructor points it first at the postgres database, to drop and recreate
 * the test database, and then at the new database, which the program under test inherits.
 */
using System;
using System.IO;
using System.Reflection;
using AlneDex.Entities.Marketplace.Base;
using Npgsql;
using Xunit;

namespace WorkspaceCounters.Tests
{
    // Runs the program's Main on a fresh database loaded from the shipped schema. The stage tests run it
    // twice over rows holding one existing counter each: no counter may be doubled, and the existing stays.
    public class CreateCountersTests
    {
        private const string Variable = "MARKETPLACE_CONNECTION_STRING";
        /// <summary>
        /// This is captured once, before any test changes the variable, so both connection strings
        /// built from it keep its host and credentials.
        /// </summary>
        private static readonly string Server = MarketplaceConnection.ConnectionString;

        /// <summary>
        /// Request 1 has one reply, request 2 has three, request 4 has three and request 3 has
        /// none. Dossier 1 has four replies and dossier 2 has one. Dossiers 3 and 4 each have one
        /// reply but get no counters because of their flag values. Dossier 5 has no replies.
        /// </summary>
        private const string Rows = @"
            INSERT INTO procedure_request VALUES (1), (2), (3), (4);
            INSERT INTO opportunity_dossier VALUES (1, md5('1')::uuid, false, true), (2, md5('2')::uuid, false, true),
                (3, md5('3')::uuid, true, true), (4, md5('4')::uuid, false, false), (5, md5('5')::uuid, false, true);
            INSERT INTO procedure_reply VALUES (1, md5('1')::uuid, 'Submitted'), (2, md5('1')::uuid, 'Submitted'),
                (2, md5('1')::uuid, 'NoSubmittedReplies'), (2, md5('1')::uuid, 'NoSubmittedRepliesWithQuestions'),
                (4, md5('2')::uuid, 'NoReplies'), (4, md5('3')::uuid, 'Submitted'), (4, md5('4')::uuid, 'Submitted');
            INSERT INTO request_counter VALUES (4, 'RequestRepliesCount', 9);
            INSERT INTO opportunity_dossier_counter VALUES (1, 'SubmittedReplies', 9);";

        public CreateCountersTests()
        {
            var database = new NpgsqlConnectionStringBuilder(Server) { Database = "workspace_counters_test" };
            Environment.SetEnvironmentVariable(Variable, new NpgsqlConnectionStringBuilder(Server) { Database = "postgres" }.ConnectionString);
            // This closes idle pooled connections, including any a previous test left open to the
            // test database, before that database is dropped.
            NpgsqlConnection.ClearAllPools();
            MarketplaceConnection.Execute("DROP DATABASE IF EXISTS workspace_counters_test WITH (FORCE)");
            MarketplaceConnection.Execute("CREATE DATABASE workspace_counters_test");
            Environment.SetEnvironmentVariable(Variable, database.ConnectionString);
            // The schema file is read from the test output folder. It is sent as one command, so
            // it may hold several statements.
            MarketplaceConnection.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Marketplace.sql")));
        }

        private static string Run()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            // With empty input, any console read in the program ends at once instead of waiting.
            Console.SetIn(new StringReader(""));
            Assembly.Load("WorkspaceCounters").EntryPoint.Invoke(null, new object[] { new string[0] });
            return output.ToString();
        }

        private static string Counters(string table)
        {
            // translate turns commas into colons and drops the parentheses, so the row
            // (1,SubmittedReplies,9) reads 1:SubmittedReplies:9. Rows are then sorted as text.
            return string.Join(" ", MarketplaceConnection.Read($"SELECT translate(c::text, ',()', ':') FROM {table} c ORDER BY 1", r => r.GetString(0)));
        }

        [Fact]
        public void BuyerStageCountsTheRepliesOfEachRequestWithReplies()
        {
            MarketplaceConnection.Execute(Rows);

            // Only the second run's output is checked, after the first run has already written
            // counters.
            Run();

            Assert.Contains("Finished Creating BuyerWorkspaceCounters", Run());
            // Request 4 keeps its preset 9 although it has three replies, and request 3, which has
            // no replies, gets no counter.
            Assert.Equal("1:RequestRepliesCount:1 2:RequestRepliesCount:3 4:RequestRepliesCount:9", Counters("request_counter"));
        }

        [Fact]
        public void OpportunityStageCountsTheRepliesOfEachDossierNotSystemWithInterest()
        {
            MarketplaceConnection.Execute(Rows);

            Run();

            Assert.Contains("Finished Creating OpportunityWorkspaceCounters", Run());
            // Dossier 1 keeps its preset SubmittedReplies 9 and gets SupplierRepliesCount 4 for
            // its four replies.
            Assert.Equal("1:RepliesInState:2 1:SubmittedReplies:9 1:SupplierRepliesCount:4 2:RepliesInState:1 2:SupplierRepliesCount:1",
                Counters("opportunity_dossier_counter"));
        }

        [Fact]
        public void BuyerStageReadsEveryRequestOnceOverSeveralPages()
        {
            MarketplaceConnection.Execute(@"INSERT INTO procedure_request SELECT generate_series(1, 1001);
                INSERT INTO procedure_reply (procedure_request_id, base_state) SELECT generate_series(1, 1001), 'Submitted';");

            // The expected line implies pages of 500, so the third page, starting at 1001, holds
            // only the last request.
            Assert.Contains("startIndex: 1001, endIndex: 1501, affectedRows: 1", Run());
            Assert.Equal("1001 1001", MarketplaceConnection.Read("SELECT count(*) || ' ' || count(DISTINCT procedure_request_counters_id) FROM request_counter", r => r.GetString(0))[0]);
        }

        [Fact]
        public void UnreachableDatabasePrintsTheErrorAndTheProgramFinishes()
        {
            // The test expects nothing to listen on port 1, so the very first connection is
            // refused.
            Environment.SetEnvironmentVariable(Variable, "Host=localhost;Port=1;Database=marketplace");

            var output = Run();

            // The error is printed once the opportunity stage has started. No stage reports
            // finishing, yet the program still reaches its last line.
            Assert.Contains("Connection refused", output);
            Assert.Contains("Started Creating OpportunityWorkspaceCounters", output);
            Assert.DoesNotContain("Finished Creating", output);
            Assert.EndsWith("Finished....", output.TrimEnd());
        }
    }
}
