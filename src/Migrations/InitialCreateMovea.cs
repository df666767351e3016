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

        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
    }
}
