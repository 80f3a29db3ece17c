/*
 * An Entity Framework Core migration that adds the same three columns (DTInserted, DTLastUpdate,
 * GlobalUID) to each of ten existing tables, and removes them again on rollback. Up and Down
 * mirror each other table by table, so applying Up and then Down returns the schema to its earlier
 * shape. Neither method reads or rewrites row data beyond what the column defaults supply. Any
 * data written to these columns is lost when Down runs.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Seltefen.Core.Migrations
{
    public partial class BaseEntityAdded : Migration
    {
        /// <summary>
        /// Applied by the EF Core migrator when the database is moved forward past this migration.
        /// Each table gets the same triple in the same order, so a table added to or removed from
        /// this list must also be added to or removed from Down.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // DTInserted is non-nullable, so rows that already exist need a value when the column
            // is created; the default supplies the minimum DateTime value with no time zone kind.
            // For example, a WidgetConfig row inserted before this migration reads back with that
            // minimum value, not its real insert time.
            migrationBuilder.AddColumn<DateTime>("DTInserted", "WidgetConfig", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            // DTLastUpdate follows the same rule as DTInserted, so existing rows also start at the
            // minimum DateTime value until something writes to them.
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "WidgetConfig", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            // GlobalUID is nullable with no default, so existing rows get null here, while new
            // values are capped at 38 characters by the column length.
            migrationBuilder.AddColumn<string>("GlobalUID", "WidgetConfig", maxLength: 38, nullable: true);
            // From here on, the same three columns with the same types, defaults and length limit
            // are added to each remaining table.
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Widget2UIMenus", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Widget2UIMenus", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Widget2UIMenus", maxLength: 38, nullable: true);
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Widget2SendCommands", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Widget2SendCommands", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Widget2SendCommands", maxLength: 38, nullable: true);
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Widget2ReceiveCommands", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Widget2ReceiveCommands", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Widget2ReceiveCommands", maxLength: 38, nullable: true);
            // Widgets gets the same triple as the tables linked to it above, so both link tables
            // and the main table carry these columns after Up.
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Widgets", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Widgets", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Widgets", maxLength: 38, nullable: true);
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Lvl2Entries", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Lvl2Entries", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Lvl2Entries", maxLength: 38, nullable: true);
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Lvl1Entries", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Lvl1Entries", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Lvl1Entries", maxLength: 38, nullable: true);
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Logics", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Logics", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Logics", maxLength: 38, nullable: true);
            migrationBuilder.AddColumn<DateTime>("DTInserted", "Configurations", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "Configurations", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<string>("GlobalUID", "Configurations", maxLength: 38, nullable: true);
            migrationBuilder.AddColumn<DateTime>("DTInserted", "CommandTemplates", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            migrationBuilder.AddColumn<DateTime>("DTLastUpdate", "CommandTemplates", nullable: false, defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
            // CommandTemplates is the last of the ten tables; after this line all ten carry
            // DTInserted, DTLastUpdate and GlobalUID.
            migrationBuilder.AddColumn<string>("GlobalUID", "CommandTemplates", maxLength: 38, nullable: true);
        }

        /// <summary>
        /// Run when this migration is reverted, and undoes Up by dropping exactly the thirty
        /// columns it created. Values stored in them are discarded, and re-applying Up afterwards
        /// brings back the defaults rather than the old data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The drops follow the same table order as Up, three columns per table, so each
            // AddColumn above has exactly one matching DropColumn.
            migrationBuilder.DropColumn("DTInserted", "WidgetConfig");
            migrationBuilder.DropColumn("DTLastUpdate", "WidgetConfig");
            migrationBuilder.DropColumn("GlobalUID", "WidgetConfig");
            migrationBuilder.DropColumn("DTInserted", "Widget2UIMenus");
            migrationBuilder.DropColumn("DTLastUpdate", "Widget2UIMenus");
            migrationBuilder.DropColumn("GlobalUID", "Widget2UIMenus");
            migrationBuilder.DropColumn("DTInserted", "Widget2SendCommands");
            migrationBuilder.DropColumn("DTLastUpdate", "Widget2SendCommands");
            migrationBuilder.DropColumn("GlobalUID", "Widget2SendCommands");
            migrationBuilder.DropColumn("DTInserted", "Widget2ReceiveCommands");
            migrationBuilder.DropColumn("DTLastUpdate", "Widget2ReceiveCommands");
            migrationBuilder.DropColumn("GlobalUID", "Widget2ReceiveCommands");
            // Dropping from Widgets removes only these three columns; the table and its other
            // columns stay as they were before Up.
            migrationBuilder.DropColumn("DTInserted", "Widgets");
            migrationBuilder.DropColumn("DTLastUpdate", "Widgets");
            migrationBuilder.DropColumn("GlobalUID", "Widgets");
            migrationBuilder.DropColumn("DTInserted", "Lvl2Entries");
            migrationBuilder.DropColumn("DTLastUpdate", "Lvl2Entries");
            migrationBuilder.DropColumn("GlobalUID", "Lvl2Entries");
            migrationBuilder.DropColumn("DTInserted", "Lvl1Entries");
            migrationBuilder.DropColumn("DTLastUpdate", "Lvl1Entries");
            migrationBuilder.DropColumn("GlobalUID", "Lvl1Entries");
            migrationBuilder.DropColumn("DTInserted", "Logics");
            migrationBuilder.DropColumn("DTLastUpdate", "Logics");
            migrationBuilder.DropColumn("GlobalUID", "Logics");
            migrationBuilder.DropColumn("DTInserted", "Configurations");
            migrationBuilder.DropColumn("DTLastUpdate", "Configurations");
            migrationBuilder.DropColumn("GlobalUID", "Configurations");
            // The final drops match the last adds in Up, leaving CommandTemplates, like the other
            // nine tables, without any of the three columns.
            migrationBuilder.DropColumn("DTInserted", "CommandTemplates");
            migrationBuilder.DropColumn("DTLastUpdate", "CommandTemplates");
            migrationBuilder.DropColumn("GlobalUID", "CommandTemplates");
        }
    }
}
