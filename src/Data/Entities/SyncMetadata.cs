/*
 * Records, for each entity name, when that entity was last synced; kept locally only.
 */
using System;

namespace SchoolUI.Data.Entities
{
    public class SyncMetadata
    {
        public int Id { get; set; }
        public string EntityName { get; set; } = string.Empty;
        public DateTime LastSyncedAt { get; set; }
    }
}
