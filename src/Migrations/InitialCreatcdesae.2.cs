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
    }
}
