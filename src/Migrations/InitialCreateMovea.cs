using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260706090610_InitialCreateMovea")]
    public partial class InitialCreateMovea : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Streams",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StreamName = table.Column<string>(type: "TEXT", nullable: true),
                    StreamCapacity = table.Column<int>(type: "INTEGER", nullable: true),
                    TeacherId = table.Column<int>(type: "INTEGER", nullable: true),
                    TeacherNames = table.Column<string>(type: "TEXT", nullable: true),
                    OccupiedSeats = table.Column<int>(type: "INTEGER", nullable: true),
                    RemainingSeats = table.Column<int>(type: "INTEGER", nullable: true),
                    CapacityStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    IsArchived = table.Column<string>(type: "TEXT", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Streams", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Streams");
        }
    }
}
