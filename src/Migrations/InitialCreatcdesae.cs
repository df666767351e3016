/*
 * Adds a nullable TEXT column "AdminPass" to the School table when applied, and removes it when
 * rolled back; the attributes bind it to SchoolLocalDbContext and set its place among the other
 * migrations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260603013203_InitialCreatcdesae")]
    public partial class InitialCreatcdesae : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing School rows receive null and need no default value.
            migrationBuilder.AddColumn<string>(
                name: "AdminPass",
                table: "School",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the column discards any values stored in it.
            migrationBuilder.DropColumn(
                name: "AdminPass",
                table: "School");
        }
    }
}
