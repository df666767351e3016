/*
 * Runs read-only Entity Framework Core queries against the injected school context, returning each
 * table as a list or the single row flagged current. Every query uses AsNoTracking, so results are
 * detached snapshots and changing them saves nothing through this context. All methods share one
 * context, and EF Core does not allow overlapping operations on a context, so each call should be
 * awaited before the next starts.
 */
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using System.Linq.Expressions;

public class LocalDbReaderService
{
    /// <summary>
    /// Supplied by the caller and never disposed here, so its lifetime belongs to whoever created
    /// it.
    /// </summary>
    private readonly SchoolLocalDbContext _context;

    public LocalDbReaderService(SchoolLocalDbContext context)
    {
        _context = context;
    }

    // =========================================================================
    // STUDENTS
    // =========================================================================

    public async Task<List<Student>> GetStudentsAsync()
        => await _context.Students.AsNoTracking().ToListAsync();

    public async Task<List<StudentYearLevel>> GetStudentGradesAsync()
        => await _context.StudentYearLevels.AsNoTracking().ToListAsync();

    // =========================================================================
    // SCHOOL YEARS & TERMS
    // =========================================================================

    public async Task<List<SchoolYear>> GetSchoolYearsAsync()
        => await _context.SchoolYears.AsNoTracking().ToListAsync();

    /// <summary>
    /// Matches only the exact string "Yes", so "yes" or "Y" is not current. With no ordering, if
    /// several rows match, which one returns is not fixed; with none, the result is null.
    /// </summary>
    public async Task<SchoolYear?> GetCurrentYearAsync()
        => await _context.SchoolYears.AsNoTracking()
            .FirstOrDefaultAsync(y => y.IsCurrent == "Yes");

    public async Task<List<SchoolTerm>> GetSchoolTermsAsync()
        => await _context.SchoolTerms.AsNoTracking().ToListAsync();

    /// <summary>
    /// Follows the same "Yes" rule as the year lookup, and returns null when no term is flagged.
    /// </summary>
    public async Task<SchoolTerm?> GetCurrentTermAsync()
        => await _context.SchoolTerms.AsNoTracking()
            .FirstOrDefaultAsync(t => t.IsCurrent == "Yes");

    // =========================================================================
    // HR – EMPLOYEES
    // =========================================================================

    public async Task<List<Employee>> GetEmployeesAsync()
        => await _context.Employees.AsNoTracking().ToListAsync();
    public async Task<List<Department>> GetDepartmentsAsync()
        => await _context.Departments.AsNoTracking().ToListAsync();
    public async Task<List<EmployeePosition>> GetPositionsAsync()
        => await _context.EmployeePositions.AsNoTracking().ToListAsync();

    // =========================================================================
    // GENERIC HELPER (optional – works for any table)
    // =========================================================================

    public async Task<List<T>> GetAllAsync<T>() where T : class
        => await _context.Set<T>().AsNoTracking().ToListAsync();
}
