using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SchoolUI.Data;

#nullable disable

namespace SchoolUI.Migrations
{
    [DbContext(typeof(SchoolLocalDbContext))]
    [Migration("20260525132857_InitialCreateaccd")]
    public partial class InitialCreateaccd : Migration
    {
    }
}
