/*
 * Schema migration that extends an existing database: Up adds nullable text columns MetaOptions
 * and roleIDs to the widget, menu and command-template tables, then creates AuthRoles and
 * AuthUsers, linked by a role foreign key, with an index on that key and a unique index on
 * Username. Down undoes the same steps in reverse dependency order. The two tables must be created
 * and dropped in the order shown, because AuthUsers points at AuthRoles.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Seltefen.Core.Migrations
{
    public partial class UserAuthRolesMetaOptions : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each added column is nullable, so rows already in the table take null and no default
            // value is needed for them to stay valid.
            migrationBuilder.AddColumn<string>(
                name: "MetaOptions",
                table: "Widgets",
                nullable: true);

            // The same column name, roleIDs, goes onto four tables; each AddColumn names its own
            // table, so this step touches Widgets only.
            migrationBuilder.AddColumn<string>(
                name: "roleIDs",
                table: "Widgets",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "roleIDs",
                table: "Widget2UIMenus",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "roleIDs",
                table: "Lvl2Entries",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "roleIDs",
                table: "Lvl1Entries",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "MetaOptions",
                table: "CommandTemplates",
                nullable: true);

            // AuthRoles has to exist before AuthUsers is created, since the AuthUsers foreign key
            // refers to AuthRoles.AuthRoleID.
            migrationBuilder.CreateTable(
                name: "AuthRoles",
                columns: table => new
                {
                    AuthRoleID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DTInserted = table.Column<DateTime>(nullable: false),
                    DTLastUpdate = table.Column<DateTime>(nullable: false),
                    GlobalUID = table.Column<string>(maxLength: 38, nullable: true),
                    IsReadOnly = table.Column<bool>(nullable: false),
                    Rolename = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    // The SQLite autoincrement annotation on AuthRoleID lets the database assign
                    // the key when a row is inserted without one.
                    table.PrimaryKey("PK_AuthRoles", x => x.AuthRoleID);
                });

            // PasswordHash, PasswordSalt and Username are declared not null, so inserting a user
            // without any of them fails at the database.
            migrationBuilder.CreateTable(
                name: "AuthUsers",
                columns: table => new
                {
                    AuthUserID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DTInserted = table.Column<DateTime>(nullable: false),
                    DTLastUpdate = table.Column<DateTime>(nullable: false),
                    DenyCloudAccess = table.Column<bool>(nullable: false),
                    Email = table.Column<string>(nullable: true),
                    Fullname = table.Column<string>(nullable: true),
                    GlobalUID = table.Column<string>(maxLength: 38, nullable: true),
                    IsInitial = table.Column<bool>(nullable: false),
                    PasswordHash = table.Column<string>(nullable: false),
                    PasswordLastUpdate = table.Column<DateTimeOffset>(nullable: false),
                    PasswordSalt = table.Column<string>(nullable: false),
                    RoleAuthRoleID = table.Column<int>(nullable: true),
                    State = table.Column<int>(nullable: false),
                    Username = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AuthUsers", x => x.AuthUserID);
                    // RoleAuthRoleID is nullable, so a user may have no role; Restrict makes the
                    // database refuse to delete a role that any user still references.
                    table.ForeignKey(
                        name: "FK_AuthUsers_AuthRoles_RoleAuthRoleID",
                        column: x => x.RoleAuthRoleID,
                        principalTable: "AuthRoles",
                        principalColumn: "AuthRoleID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AuthUsers_RoleAuthRoleID",
                table: "AuthUsers",
                column: "RoleAuthRoleID");

            // The unique index makes a second user with the same Username fail on insert or
            // update.
            migrationBuilder.CreateIndex(
                name: "IX_AuthUsers_Username",
                table: "AuthUsers",
                column: "Username",
                unique: true);
        }

        /// <summary>
        /// Reverses Up; all data in the dropped tables and columns is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // AuthUsers is dropped first because its foreign key depends on AuthRoles; the reverse
            // order would fail on that constraint.
            migrationBuilder.DropTable(
                name: "AuthUsers");

            migrationBuilder.DropTable(
                name: "AuthRoles");

            // The column drops come after the table drops, but they do not depend on them; they
            // reverse the six AddColumn calls one by one.
            migrationBuilder.DropColumn(
                name: "MetaOptions",
                table: "Widgets");

            migrationBuilder.DropColumn(
                name: "roleIDs",
                table: "Widgets");

            migrationBuilder.DropColumn(
                name: "roleIDs",
                table: "Widget2UIMenus");

            migrationBuilder.DropColumn(
                name: "roleIDs",
                table: "Lvl2Entries");

            migrationBuilder.DropColumn(
                name: "roleIDs",
                table: "Lvl1Entries");

            migrationBuilder.DropColumn(
                name: "MetaOptions",
                table: "CommandTemplates");
        }
    }
}
