/*
 * Adds two nullable columns, a text level name and an integer year-level id, to the Graduates
 * table when applied, and drops both when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolUI.Data.SchoolLocalDbContext))]
    [Migration("20260604125349_InitialCreateoulit")]
    public partial class InitialCreateoulit : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing Graduates rows take null and need no default value.
            migrationBuilder.AddColumn<string>(
                name: "LevelName",
                table: "Graduates",
                type: "TEXT",
                nullable: true);

            // A plain integer column: this migration creates no foreign key or index for it.
            migrationBuilder.AddColumn<int>(
                name: "YearLevelId",
                table: "Graduates",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any values already stored in these columns.
            migrationBuilder.DropColumn(
                name: "LevelName",
                table: "Graduates");

            migrationBuilder.DropColumn(
                name: "YearLevelId",
                table: "Graduates");
        }
    }
}
