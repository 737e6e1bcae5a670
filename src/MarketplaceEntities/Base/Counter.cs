using System;
using System.Collections.Generic;
using System.Linq;

namespace AlneDex.Entities.Marketplace.Base
{
    public enum CounterTypeEnum
    {
        SupplierRepliesCount,
        SubmittedReplies,
        RepliesInState,
        RequestRepliesCount
    }

    public abstract class Counter
    {
        internal long OwnerId { get; set; }
        public CounterTypeEnum CounterType { get; set; }
        public long CounterValue { get; set; }
    }

    // A counter table: the owner's id, the counter's type by name and its value.
    internal class CounterTable<T> where T : Counter, new()
    {
        private readonly string table;
        private readonly string ownerColumn;

        public CounterTable(string table, string ownerColumn)
        {
            this.table = table;
            this.ownerColumn = ownerColumn;
        }

        public List<T> ByOwner(long ownerId)
        {
            return MarketplaceConnection.Read($"SELECT counter_type, counter_value FROM {table} WHERE {ownerColumn} = $1",
                r => new T { OwnerId = ownerId, CounterType = Enum.Parse<CounterTypeEnum>(r.GetString(0)), CounterValue = r.GetInt64(1) },
                ownerId);
        }

        public void Save(List<T> counters)
        {
            MarketplaceConnection.Execute($"INSERT INTO {table} ({ownerColumn}, counter_type, counter_value) SELECT * FROM unnest($1, $2, $3)",
                counters.Select(c => c.OwnerId).ToArray(),
                counters.Select(c => c.CounterType.ToString()).ToArray(),
                counters.Select(c => c.CounterValue).ToArray());
        }
    }
}
