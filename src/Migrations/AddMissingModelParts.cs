/*
 * Brings the local SQLite schema level with the entity model. Up adds nullable stream columns to
 * Students and Classes, adds three nullable document-link columns to ScholarshipApplications, adds
 * a required ProfileId to LocalSessions, and creates the Modules and Permits tables; Down removes
 * the same pieces. EF Core applies migrations in the order of the id in the Migration attribute,
 * and the DbContext attribute ties this one to SchoolLocalDbContext.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <summary>
    /// Creates what the model uses and no earlier migration made: the stream columns of Classes and
    /// Students, LocalSessions.ProfileId, the three extra document links of ScholarshipApplications,
    /// and the Modules and Permits tables.
    /// </summary>
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260707000000_AddMissingModelParts")]
    public partial class AddMissingModelParts : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so student rows that already exist need no value and read as null.
            migrationBuilder.AddColumn<int>(
                name: "StreamId",
                table: "Students",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "StreamName",
                table: "Students",
                type: "TEXT",
                nullable: true);

            // The three document-link columns are nullable text, so applications that already
            // exist get null.
            migrationBuilder.AddColumn<string>(
                name: "CertificatesUrl",
                table: "ScholarshipApplications",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "EnrollmentLetterUrl",
                table: "ScholarshipApplications",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "IdFrontUrl",
                table: "ScholarshipApplications",
                type: "TEXT",
                nullable: true);

            // Not nullable, with a default of 0: SQLite needs a value when a NOT NULL column is
            // added to a filled table, so each session row already present gets ProfileId 0.
            migrationBuilder.AddColumn<int>(
                name: "ProfileId",
                table: "LocalSessions",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // The same pair of nullable stream columns as on Students.
            migrationBuilder.AddColumn<int>(
                name: "StreamId",
                table: "Classes",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "StreamName",
                table: "Classes",
                type: "TEXT",
                nullable: true);

            // Sqlite:Autoincrement emits AUTOINCREMENT, so SQLite never reuses the id of a deleted
            // row.
            migrationBuilder.CreateTable(
                name: "Modules",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Modules", x => x.Id);
                });

            // One row per profile and module with six permission flags, stored as INTEGER 0 or 1
            // in SQLite. ProfileId and ModuleId are nullable and carry no foreign key, so the
            // database ties them to no other table, and ModuleName is stored beside ModuleId.
            migrationBuilder.CreateTable(
                name: "Permits",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProfileId = table.Column<int>(type: "INTEGER", nullable: true),
                    ModuleId = table.Column<int>(type: "INTEGER", nullable: true),
                    ModuleName = table.Column<string>(type: "TEXT", nullable: true),
                    CanView = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanAdd = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanEdit = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanDelete = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanArchive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanUnarchive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Permits", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops both new tables first and then each added column, undoing everything Up
            // did.
            migrationBuilder.DropTable(
                name: "Modules");

            migrationBuilder.DropTable(
                name: "Permits");

            migrationBuilder.DropColumn(
                name: "StreamId",
                table: "Students");

            migrationBuilder.DropColumn(
                name: "StreamName",
                table: "Students");

            // The document links held in these three columns are lost when Down runs.
            migrationBuilder.DropColumn(
                name: "CertificatesUrl",
                table: "ScholarshipApplications");

            migrationBuilder.DropColumn(
                name: "EnrollmentLetterUrl",
                table: "ScholarshipApplications");

            migrationBuilder.DropColumn(
                name: "IdFrontUrl",
                table: "ScholarshipApplications");

            // Dropping ProfileId discards each session's stored profile; running Up again brings
            // the column back with 0.
            migrationBuilder.DropColumn(
                name: "ProfileId",
                table: "LocalSessions");

            migrationBuilder.DropColumn(
                name: "StreamId",
                table: "Classes");

            migrationBuilder.DropColumn(
                name: "StreamName",
                table: "Classes");
        }
    }
}
