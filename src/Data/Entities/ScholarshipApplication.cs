using System;

namespace SchoolUI.Data.Entities;

public partial class ScholarshipApplication
{
    public int Id { get; set; }

    /// <summary>
    /// A separate value from Id. The screen model exposes it as ApplicattionId.
    /// </summary>
    public string RecordIdNumber { get; set; } = null!;

    public int? ScholarshipId { get; set; }

    public string? ScholarshipName { get; set; }

    public string ApplicantNames { get; set; } = null!;

    public string ApplicantEmail { get; set; } = null!;

    public string PhoneNumber { get; set; } = null!;

    public string BirthDate { get; set; } = null!;

    public string CurrentSchool { get; set; } = null!;

    public string ApplicantGrade { get; set; } = null!;

    /// <summary>
    /// Each Url field holds a document link as text and may be null.
    /// </summary>
    public string? AchievementsUrl { get; set; }

    public string? EssayUrl { get; set; }

    public string? IdFrontUrl { get; set; }

    public string? PassportPhotoUrl { get; set; }

    public string? NationalIdUrl { get; set; }

    public string? BirthCertificateUrl { get; set; }

    public string? ParentNationalIdUrl { get; set; }

    public string? TranscriptUrl { get; set; }

    public string? CertificatesUrl { get; set; }

    public string? ReportCardUrl { get; set; }

    public string? AdmissionLetterUrl { get; set; }

    public string? SchoolIdCardUrl { get; set; }

    public string? RecommendationLetterUrl { get; set; }

    public string? EnrollmentLetterUrl { get; set; }

    public string? FinancialProofUrl { get; set; }

    public string? MedicalReportUrl { get; set; }

    /// <summary>
    /// Required, unlike IsArchived, which the screen model reads as "yes" or "no" in any letter
    /// case.
    /// </summary>
    public string Status { get; set; } = null!;

    public string? Notes { get; set; }

    public DateTime? CreatedAt { get; set; }

    public DateTime? UpdatedAt { get; set; }

    public string? IsArchived { get; set; }
}
