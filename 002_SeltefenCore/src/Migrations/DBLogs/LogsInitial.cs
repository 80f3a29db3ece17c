/*
 * EF Core migration for the SQLite log database. Up creates the Logs table with an
 * auto-incrementing key and two indexes, one on the time and one on the key. Down drops the table
 * again.
 */
using System;
using Seltefen.Core.Service;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Seltefen.Core.Migrations.DBLogs
{
    /// <summary>
    /// Creates the log table that DBLogsContextModelSnapshot describes.
    /// </summary>
    [DbContext(typeof(DBLogsContext))]
    [Migration("20170601000000_LogsInitial")]
    public class LogsInitial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Key and InsertDate are required. The four ValAs columns are nullable, so a row can
            // fill only the column that matches its value's type.
            migrationBuilder.CreateTable(
                name: "Logs",
                columns: table => new
                {
                    LogID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(nullable: false),
                    InsertDate = table.Column<DateTime>(nullable: false),
                    ValAsStr = table.Column<string>(nullable: true),
                    ValAsDec = table.Column<decimal>(nullable: true),
                    ValAsInt = table.Column<int>(nullable: true),
                    ValAsBool = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    // LogID is the primary key. With SQLite autoincrement, ids of deleted rows are
                    // not handed out again.
                    table.PrimaryKey("PK_Logs", x => x.LogID);
                });

            // Lets queries filter or sort by InsertDate without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_Logs_InsertDate",
                table: "Logs",
                column: "InsertDate");

            // Lets queries select the entries of one Key without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_Logs_Key",
                table: "Logs",
                column: "Key");
        }

        /// <summary>
        /// Dropping the table also removes its indexes and every logged value.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Logs");
        }
    }
}
