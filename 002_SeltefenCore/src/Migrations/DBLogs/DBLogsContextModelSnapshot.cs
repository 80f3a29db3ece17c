/*
 * Entity Framework Core model snapshot for DBLogsContext. It describes a Logs table of LogEntry
 * rows keyed by a generated LogID, and migrations compare the current model against it.
 */
using System;
using Seltefen.Core.Migrations.DBLogs;
using Seltefen.Core.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Seltefen.Core.Migrations.DBLogs
{
    [DbContext(typeof(DBLogsContext))]
    class DBLogsContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "1.1.2");

            modelBuilder.Entity("Seltefen.Base.Models.DB.LogEntry", b =>
                {
                    b.Property<long>("LogID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("InsertDate");

                    b.Property<string>("Key")
                        .IsRequired();

                    // The row has nullable columns for bool, decimal, int and string values, and
                    // only Key is marked required.
                    b.Property<bool?>("ValAsBool");

                    b.Property<decimal?>("ValAsDec");

                    b.Property<int?>("ValAsInt");

                    b.Property<string>("ValAsStr");

                    b.HasKey("LogID");

                    // InsertDate and Key each get their own index, not a combined one.
                    b.HasIndex("InsertDate");

                    b.HasIndex("Key");

                    b.ToTable("Logs");
                });
        }
    }
}
