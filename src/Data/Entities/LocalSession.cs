/*
 * Holds the signed-in session in the local LocalSessions table only, with no JSON names; ProfileId
 * got its column in AddMissingModelParts, with 0 for rows that already existed.
 */
using System;

namespace SchoolUI.Data.Entities
{
    public class LocalSession
    {
        public int Id { get; set; }
        public string ApiKey { get; set; } = string.Empty;
        public DateTime LoggedInAt { get; set; }
        public int SchoolId { get; set; }
        public string? SchoolName { get; set; }
        public int UserId { get; set; }
        public string Username { get; set; } = string.Empty;
        public int ProfileId { get; set; }
    }
}
