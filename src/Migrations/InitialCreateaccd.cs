/*
 * Schema migration for SchoolLocalDbContext: applying it adds two optional text columns to the
 * ActivityLogs table, and reverting it drops those same columns, returning the schema to its prior
 * shape.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260525132857_InitialCreateaccd")]
    public partial class InitialCreateaccd : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing log rows get NULL and no default value is needed.
            migrationBuilder.AddColumn<string>(
                name: "PersonNames",
                table: "ActivityLogs",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PersonPost",
                table: "ActivityLogs",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any values stored in these columns, and running Up again brings
            // them back empty.
            migrationBuilder.DropColumn(
                name: "PersonNames",
                table: "ActivityLogs");

            migrationBuilder.DropColumn(
                name: "PersonPost",
                table: "ActivityLogs");
        }
    }
}
