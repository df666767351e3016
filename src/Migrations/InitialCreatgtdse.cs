using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SchoolUI.Migrations
{
    [DbContext(typeof(global::SchoolUI.Data.SchoolLocalDbContext))]
    [Migration("20260602190506_InitialCreatgtdse")]
    public partial class InitialCreatgtdse : Migration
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
