using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260515094931_InitialCreateSubjectIdOnstudentClass")]
    public partial class InitialCreateSubjectIdOnstudentClass : Migration
    {
    }
}
