/*
 * Extends the schema tracked by SchoolLocalDbContext with four nullable integer columns: three on
 * UnitMarks and one on StudentExams. Up adds them and Down drops the same four, so applying then
 * reverting leaves the tables as before.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260519101819_InitialCreatredse")]
    public partial class InitialCreatredse : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in UnitMarks need no default and simply hold NULL in each
            // new column.
            migrationBuilder.AddColumn<int>(
                name: "CreditUnits",
                table: "UnitMarks",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "MaxScore",
                table: "UnitMarks",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "Units",
                table: "UnitMarks",
                type: "INTEGER",
                nullable: true);

            // StudentExams gets its own MaxScore, separate from the same-named column on
            // UnitMarks.
            migrationBuilder.AddColumn<int>(
                name: "MaxScore",
                table: "StudentExams",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a column discards any values written to it since Up ran.
            migrationBuilder.DropColumn(
                name: "CreditUnits",
                table: "UnitMarks");

            migrationBuilder.DropColumn(
                name: "MaxScore",
                table: "UnitMarks");

            migrationBuilder.DropColumn(
                name: "Units",
                table: "UnitMarks");

            migrationBuilder.DropColumn(
                name: "MaxScore",
                table: "StudentExams");
        }
    }
}
