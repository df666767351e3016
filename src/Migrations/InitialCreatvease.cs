/*
 * Schema migration that adds two columns to the Streams table in Up and removes them in Down, so
 * Down mirrors Up column for column.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260706152022_InitialCreatvease")]
    public partial class InitialCreatvease : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in Streams take NULL here and need no default value; the
            // same holds for LevelName below.
            migrationBuilder.AddColumn<int>(
                name: "LevelId",
                table: "Streams",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "LevelName",
                table: "Streams",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any values stored in them.
            migrationBuilder.DropColumn(
                name: "LevelId",
                table: "Streams");

            migrationBuilder.DropColumn(
                name: "LevelName",
                table: "Streams");
        }
    }
}
