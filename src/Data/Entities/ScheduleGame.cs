using System;

namespace SchoolUI.Data.Entities;

public partial class ScheduleGame
{
    public int Id { get; set; }

    public string SportNames { get; set; } = null!;

    public string Date { get; set; } = null!;

    public string StartTime { get; set; } = null!;

    public string? EndTime { get; set; }

    public string Location { get; set; } = null!;

    public string Opponent { get; set; } = null!;

    public string? GameStatus { get; set; }

    public string? Details { get; set; }

    public DateTime? CreatedAt { get; set; }

    public DateTime? UpdatedAt { get; set; }

    /// <summary>
    /// Held as text, not a flag. The screen model reads "yes" and "no" in any letter case as
    /// archived and active.
    /// </summary>
    public string? IsArchived { get; set; }

    public string? OutComeNotes { get; set; }
}
