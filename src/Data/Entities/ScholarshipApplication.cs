/*
 * Holds one scholarship application as it travels in JSON: applicant details, the requested
 * scholarship, a review status with notes, and a set of document links, each kept as a URL string.
 * Most properties are pinned by JsonPropertyName to snake_case keys, so System.Text.Json maps them
 * whatever the C# names are. ScholarshipApplicationModel wraps an instance and edits it in place.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class ScholarshipApplication 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    /// <summary>
    /// Record number kept as text, separate from the integer Id; the model exposes it as
    /// ApplicationId.
    /// </summary>
    [JsonPropertyName("record_number")] 
    public string? RecordIdNumber { get; set; }

    /// <summary>
    /// Integer reference to the requested scholarship, left null when the key is absent or null;
    /// ScholarshipName carries its display text alongside.
    /// </summary>
    [JsonPropertyName("requested_scholarship")] 
    public int? ScholarshipId { get; set; }

    [JsonPropertyName("scholarship_name")] 
    public string? ScholarshipName { get; set; }

    [JsonPropertyName("applicant_name")] 
    public string? ApplicantNames { get; set; }

    [JsonPropertyName("email")] 
    public string? ApplicantEmail { get; set; }

    [JsonPropertyName("phone_number")] 
    public string? PhoneNumber { get; set; }

    [JsonPropertyName("date_of_birth")] 
    public string? BirthDate { get; set; }

    [JsonPropertyName("current_school")] 
    public string? CurrentSchool { get; set; }

    [JsonPropertyName("grade_or_level")] 
    public string? ApplicantGrade { get; set; }

    [JsonPropertyName("status")] 
    public string? Status { get; set; }

    [JsonPropertyName("review_notes")] 
    public string? Notes { get; set; }

    [JsonPropertyName("passport_photo_url")] 
    public string? PassportPhotoUrl { get; set; }

    [JsonPropertyName("national_id_url")] 
    public string? NationalIdUrl { get; set; }

    [JsonPropertyName("birth_certificate_url")] 
    public string? BirthCertificateUrl { get; set; }

    [JsonPropertyName("parent_national_id_url")] 
    public string? ParentNationalIdUrl { get; set; }

    [JsonPropertyName("transcript_url")] 
    public string? TranscriptUrl { get; set; }

    [JsonPropertyName("report_card_url")] 
    public string? ReportCardUrl { get; set; }

    [JsonPropertyName("admission_letter_url")] 
    public string? AdmissionLetterUrl { get; set; }

    [JsonPropertyName("school_id_card_url")] 
    public string? SchoolIdCardUrl { get; set; }

    [JsonPropertyName("recommendation_letter_url")] 
    public string? RecommendationLetterUrl { get; set; }

    [JsonPropertyName("financial_proof_url")] 
    public string? FinancialProofUrl { get; set; }

    [JsonPropertyName("medical_report_url")] 
    public string? MedicalReportUrl { get; set; }

    [JsonPropertyName("essay_url")] 
    public string? EssayUrl { get; set; }

    [JsonPropertyName("achievements_url")] 
    public string? AchievementsUrl { get; set; }

    /// <summary>
    /// These three carry no JsonPropertyName, so their JSON names follow the serializer's naming
    /// options rather than a fixed key.
    /// </summary>
    public string? IdFrontUrl { get; set; }

    public string? CertificatesUrl { get; set; }

    public string? EnrollmentLetterUrl { get; set; }

    /// <summary>
    /// "is_deleted" arrives as text; the model shows the row when it reads "no" and offers recovery
    /// when it reads "yes", in any letter case.
    /// </summary>
    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    /// <summary>
    /// Parsed from the JSON value into DateTime; null when the key is missing or null.
    /// </summary>
    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
