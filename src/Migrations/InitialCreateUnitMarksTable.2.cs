using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace SchoolUI.Migrations
{
    [DbContext(typeof(SchoolUI.Data.SchoolLocalDbContext))]
    [Migration("20260515201738_InitialCreateUnitMarksTable")]
    public partial class InitialCreateUnitMarksTable : Migration
    {
    }
}
