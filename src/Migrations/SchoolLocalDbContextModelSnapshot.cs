#nullable disable
using SchoolUI.Data.Entities;
using SchoolUI.Data.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace SchoolUI.Migrations
{
    partial class SchoolLocalDbContextModelSnapshot : ModelSnapshot
    {
    }
}
