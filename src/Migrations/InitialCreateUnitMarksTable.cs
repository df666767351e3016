/*
 * Creates the UnitMarks table in the local SQLite database used by SchoolLocalDbContext, and drops
 * it when the migration is rolled back. Up and Down are exact opposites.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace SchoolUI.Migrations
{
    [DbContext(typeof(SchoolUI.Data.SchoolLocalDbContext))]
    [Migration("20260515201738_InitialCreateUnitMarksTable")]
    public partial class InitialCreateUnitMarksTable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column but Id is nullable, and no foreign key or index is declared, so the
            // related ids are plain integers the database does not check.
            migrationBuilder.CreateTable(
                name: "UnitMarks",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CourseUnitName = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedCourseUnitId = table.Column<int>(type: "INTEGER", nullable: true),
                    RelatedStudentExamId = table.Column<int>(type: "INTEGER", nullable: true),
                    Score = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // With Sqlite:Autoincrement on Id, SQLite never reuses an Id from a deleted
                    // row.
                    table.PrimaryKey("PK_UnitMarks", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every stored unit mark and leaves all other tables
            // untouched.
            migrationBuilder.DropTable(
                name: "UnitMarks");
        }
    }
}
