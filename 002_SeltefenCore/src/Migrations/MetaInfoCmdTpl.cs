/*
 * Adds four nullable string columns, MetaA to MetaD, to the CommandTemplates table, and drops them
 * again when the migration is rolled back.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Seltefen.Core.Migrations
{
    public partial class MetaInfoCmdTpl : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable lets rows already in the table take the new columns without a default
            // value.
            migrationBuilder.AddColumn<string>("MetaA", "CommandTemplates", nullable: true);
            migrationBuilder.AddColumn<string>("MetaB", "CommandTemplates", nullable: true);
            migrationBuilder.AddColumn<string>("MetaC", "CommandTemplates", nullable: true);
            migrationBuilder.AddColumn<string>("MetaD", "CommandTemplates", nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes any values stored in these four columns.
            migrationBuilder.DropColumn("MetaA", "CommandTemplates");
            migrationBuilder.DropColumn("MetaB", "CommandTemplates");
            migrationBuilder.DropColumn("MetaC", "CommandTemplates");
            migrationBuilder.DropColumn("MetaD", "CommandTemplates");
        }
    }
}
