/*
 * Adds two nullable integer columns, TaskTermId and TaskYearId, to the StudentExams table when the
 * migration is applied, and removes them again when it is rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260703155929_InitialCreatxetae")]
    public partial class InitialCreatxetae : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in StudentExams get NULL here and need no default value.
            migrationBuilder.AddColumn<int>(
                name: "TaskTermId",
                table: "StudentExams",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "TaskYearId",
                table: "StudentExams",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any values stored in them, so a rollback loses that
            // data.
            migrationBuilder.DropColumn(
                name: "TaskTermId",
                table: "StudentExams");

            migrationBuilder.DropColumn(
                name: "TaskYearId",
                table: "StudentExams");
        }
    }
}
