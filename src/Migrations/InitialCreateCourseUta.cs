/*
 * Extends the UnitMarks table with three nullable columns: two DateTime columns and one string
 * column. Up adds them, and Down drops the same three, which returns the table's schema to its
 * prior shape.
 */
#nullable disable

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260516122613_InitialCreateCourseUta")]
    public partial class InitialCreateCourseUta : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing UnitMarks rows get NULL and need no default value. The
            // DateTime is kept in a TEXT column.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                table: "UnitMarks",
                type: "TEXT",
                nullable: true);

            // IsArchived is a string column, not a boolean, so it holds text; existing rows start
            // as NULL.
            migrationBuilder.AddColumn<string>(
                name: "IsArchived",
                table: "UnitMarks",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                table: "UnitMarks",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any values written to them after Up ran.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                table: "UnitMarks");

            migrationBuilder.DropColumn(
                name: "IsArchived",
                table: "UnitMarks");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                table: "UnitMarks");
        }
    }
}
