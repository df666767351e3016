using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace SchoolUI.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreatxetae : Migration
    {
    }
}
