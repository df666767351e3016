using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SchoolUI.Migrations
{
    [DbContext(typeof(global::SchoolUI.Data.SchoolLocalDbContext))]
    [Migration("20260602190506_InitialCreatgtdse")]
    public partial class InitialCreatgtdse : Migration
    {
    }
}
