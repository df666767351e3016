using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260516122613_InitialCreateCourseUta")]
    public partial class InitialCreateCourseUta : Migration
    {
    }
}
