/*
 * Reads and bulk-writes counter rows for any owner table. ByOwner selects the type and value
 * columns for one owner id and parses the stored type name back into CounterTypeEnum. Insert sends
 * all counters as three parallel arrays, which PostgreSQL unnest turns into rows in one statement.
 * Subclasses expose OwnerId under their own property name.
 */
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

    // A counter row: the owner's id, the counter's type by name and its value.
    public abstract class Counter
    {
        internal long OwnerId { get; set; }
        public CounterTypeEnum CounterType { get; set; }
        public long CounterValue { get; set; }

        internal static List<T> ByOwner<T>(string table, string ownerColumn, long ownerId) where T : Counter, new()
        {
            // Enum.Parse throws if a stored type name is not a member of CounterTypeEnum.
            return MarketplaceConnection.Read($"SELECT counter_type, counter_value FROM {table} WHERE {ownerColumn} = $1",
                r => new T { OwnerId = ownerId, CounterType = Enum.Parse<CounterTypeEnum>(r.GetString(0)), CounterValue = r.GetInt64(1) },
                ownerId);
        }

        internal static void Insert<T>(string table, List<T> counters) where T : Counter
        {
            // SELECT * names no columns, so the table's column order must be owner, type, value.
            MarketplaceConnection.Execute($"INSERT INTO {table} SELECT * FROM unnest($1, $2, $3)",
                counters.Select(c => c.OwnerId).ToArray(),
                counters.Select(c => c.CounterType.ToString()).ToArray(),
                counters.Select(c => c.CounterValue).ToArray());
        }
    }
}
