/*
 * Creates and removes the starting SQLite schema for command templates, device configurations,
 * logic entries, widgets and a two-level UI menu. Up builds ten tables, placing each referenced
 * table ahead of the tables that point at it, and then adds single-column, non-unique indexes.
 * Down drops the same ten tables. BuildTargetModel describes the same schema as an entity model
 * with string-named types, so a change to a column in Up needs the matching change there. Widget
 * command links cascade on delete, while menu placements, menu nesting and widget configs
 * restrict.
 */
using System;
using Seltefen.Core.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Seltefen.Core.Migrations
{
    /// <summary>
    /// Binds the migration to DBCoreContext. Once the migration is applied, the migration id string
    /// is recorded in the migrations history table, and pending migrations run in ascending order
    /// of that id.
    /// </summary>
    [DbContext(typeof(DBCoreContext))]
    [Migration("20170528090217_InitialDB")]
    public class InitialDB : Migration
    {
        /// <summary>
        /// Creates all tables first, with keys and foreign keys declared inline, then adds the
        /// indexes, because each index needs its table to exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Sqlite:Autoincrement annotation makes the provider emit AUTOINCREMENT on the
            // integer key, so SQLite does not hand a deleted row's id to a later insert. Command,
            // Name and Type are NOT NULL, so an insert without them fails. LastValue and
            // LastValueChanged are nullable, so a template that has never reported a value holds
            // null in both.
            migrationBuilder.CreateTable(
                name: "CommandTemplates",
                columns: table => new
                {
                    CommandTemplateID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Command = table.Column<string>(nullable: false),
                    Description = table.Column<string>(nullable: true),
                    DeviceID = table.Column<string>(nullable: true),
                    LastValue = table.Column<string>(nullable: true),
                    LastValueChanged = table.Column<DateTime>(nullable: true),
                    LogicModes = table.Column<int>(nullable: false),
                    Name = table.Column<string>(nullable: false),
                    NeededValueType = table.Column<int>(nullable: false),
                    NeededValueTypeDefinition = table.Column<string>(nullable: true),
                    ReadOnly = table.Column<bool>(nullable: false),
                    Type = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CommandTemplates", x => x.CommandTemplateID);
                });

            // There is no autoincrement here, so every row needs an explicit ConfigID from the
            // caller. DeviceID and Value are NOT NULL, while Key, Type and ValueListDB may be
            // null.
            migrationBuilder.CreateTable(
                name: "Configurations",
                columns: table => new
                {
                    ConfigID = table.Column<int>(nullable: false),
                    DeviceID = table.Column<string>(nullable: false),
                    Key = table.Column<string>(nullable: true),
                    Type = table.Column<string>(nullable: true),
                    Value = table.Column<string>(nullable: false),
                    ValueListDB = table.Column<string>(nullable: true),
                    ValueType = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Composite key: a ConfigID may repeat across devices but not within one. For
                    // example, (1, "a") and (1, "b") can coexist, but a second (1, "a") is
                    // rejected as a duplicate key.
                    table.PrimaryKey("PK_Configurations", x => new { x.ConfigID, x.DeviceID });
                });

            // Data, LogicName and Enabled have no unique constraint, so two logic entries can
            // carry the same name.
            migrationBuilder.CreateTable(
                name: "Logics",
                columns: table => new
                {
                    LogicID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Data = table.Column<string>(nullable: true),
                    Enabled = table.Column<bool>(nullable: false),
                    LogicName = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Logics", x => x.LogicID);
                });

            // Top level of the menu; MenuName is required here, unlike in Lvl2Entries. Order is a
            // plain int with no uniqueness, so two entries can tie and the order between them is
            // left to the query.
            migrationBuilder.CreateTable(
                name: "Lvl1Entries",
                columns: table => new
                {
                    UIMenuLvl1EntryID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Icon = table.Column<string>(nullable: true),
                    MenuName = table.Column<string>(nullable: false),
                    Order = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lvl1Entries", x => x.UIMenuLvl1EntryID);
                });

            // WidgetTemplateID is required but carries no foreign key, so the database accepts any
            // integer there.
            migrationBuilder.CreateTable(
                name: "Widgets",
                columns: table => new
                {
                    WidgetID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    HideFromEnabledWidgets = table.Column<bool>(nullable: false),
                    PredefinedID = table.Column<string>(nullable: true),
                    WidgetTemplateID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Widgets", x => x.WidgetID);
                });

            // UIMenuLvl1EntryID is nullable, so a second-level entry can exist without a parent
            // entry.
            migrationBuilder.CreateTable(
                name: "Lvl2Entries",
                columns: table => new
                {
                    UIMenuLvl2EntryID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Icon = table.Column<string>(nullable: true),
                    MenuName = table.Column<string>(nullable: true),
                    Order = table.Column<int>(nullable: false),
                    TwoCols = table.Column<bool>(nullable: false),
                    UIMenuLvl1EntryID = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Lvl2Entries", x => x.UIMenuLvl2EntryID);
                    // Restrict means a top-level entry that still has children cannot be deleted
                    // while foreign key enforcement is on. The children must first be deleted or
                    // have their UIMenuLvl1EntryID set to null.
                    table.ForeignKey(
                        name: "FK_Lvl2Entries_Lvl1Entries_UIMenuLvl1EntryID",
                        column: x => x.UIMenuLvl1EntryID,
                        principalTable: "Lvl1Entries",
                        principalColumn: "UIMenuLvl1EntryID",
                        onDelete: ReferentialAction.Restrict);
                });

            // Links a widget to a command template it receives from. Nothing makes (WidgetID,
            // CommandTemplateID) or (WidgetID, IndexCol) unique, so the same pair may appear more
            // than once.
            migrationBuilder.CreateTable(
                name: "Widget2ReceiveCommands",
                columns: table => new
                {
                    W2RCID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CommandTemplateID = table.Column<int>(nullable: false),
                    IndexCol = table.Column<int>(nullable: false),
                    WidgetID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Widget2ReceiveCommands", x => x.W2RCID);
                    // Cascade: deleting a command template also deletes every receive link that
                    // points at it.
                    table.ForeignKey(
                        name: "FK_Widget2ReceiveCommands_CommandTemplates_CommandTemplateID",
                        column: x => x.CommandTemplateID,
                        principalTable: "CommandTemplates",
                        principalColumn: "CommandTemplateID",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a widget deletes its receive links, though the delete can
                    // still be stopped by the restricting references from WidgetConfig and
                    // Widget2UIMenus.
                    table.ForeignKey(
                        name: "FK_Widget2ReceiveCommands_Widgets_WidgetID",
                        column: x => x.WidgetID,
                        principalTable: "Widgets",
                        principalColumn: "WidgetID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same columns and rules as Widget2ReceiveCommands, kept in a separate table so send
            // links and receive links never mix.
            migrationBuilder.CreateTable(
                name: "Widget2SendCommands",
                columns: table => new
                {
                    W2SCID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CommandTemplateID = table.Column<int>(nullable: false),
                    IndexCol = table.Column<int>(nullable: false),
                    WidgetID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Widget2SendCommands", x => x.W2SCID);
                    // Cascade: removing a command template removes its send links too.
                    table.ForeignKey(
                        name: "FK_Widget2SendCommands_CommandTemplates_CommandTemplateID",
                        column: x => x.CommandTemplateID,
                        principalTable: "CommandTemplates",
                        principalColumn: "CommandTemplateID",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: removing a widget removes its send links.
                    table.ForeignKey(
                        name: "FK_Widget2SendCommands_Widgets_WidgetID",
                        column: x => x.WidgetID,
                        principalTable: "Widgets",
                        principalColumn: "WidgetID",
                        onDelete: ReferentialAction.Cascade);
                });

            // WidgetTemplateConfigID is required but has no foreign key. WidgetID is nullable, so
            // a config row can outlive its widget's link by being set to null.
            migrationBuilder.CreateTable(
                name: "WidgetConfig",
                columns: table => new
                {
                    WidgetConfigID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Value = table.Column<string>(nullable: true),
                    WidgetID = table.Column<int>(nullable: true),
                    WidgetTemplateConfigID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WidgetConfig", x => x.WidgetConfigID);
                    // Restrict: a widget that still has config rows cannot be deleted. So a widget
                    // delete that would cascade away its command links fails here unless its
                    // configs are removed or detached first.
                    table.ForeignKey(
                        name: "FK_WidgetConfig_Widgets_WidgetID",
                        column: x => x.WidgetID,
                        principalTable: "Widgets",
                        principalColumn: "WidgetID",
                        onDelete: ReferentialAction.Restrict);
                });

            // Places a widget inside a second-level menu entry, with Order giving its position.
            // Both references are nullable, so a placement may name only one side or neither.
            migrationBuilder.CreateTable(
                name: "Widget2UIMenus",
                columns: table => new
                {
                    W2UIMID = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Order = table.Column<int>(nullable: false),
                    UIMenuLvl2EntryID = table.Column<int>(nullable: true),
                    WidgetID = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Widget2UIMenus", x => x.W2UIMID);
                    // Restrict: a second-level menu entry with widget placements cannot be deleted
                    // until those placements are removed or unlinked.
                    table.ForeignKey(
                        name: "FK_Widget2UIMenus_Lvl2Entries_UIMenuLvl2EntryID",
                        column: x => x.UIMenuLvl2EntryID,
                        principalTable: "Lvl2Entries",
                        principalColumn: "UIMenuLvl2EntryID",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict: a widget that still appears in a menu placement blocks its own
                    // deletion.
                    table.ForeignKey(
                        name: "FK_Widget2UIMenus_Widgets_WidgetID",
                        column: x => x.WidgetID,
                        principalTable: "Widgets",
                        principalColumn: "WidgetID",
                        onDelete: ReferentialAction.Restrict);
                });

            // None of the indexes in this method is unique; they speed up filtering and joining
            // but allow duplicate values, such as two templates with the same Command.
            migrationBuilder.CreateIndex(
                name: "IX_CommandTemplates_Command",
                table: "CommandTemplates",
                column: "Command");

            migrationBuilder.CreateIndex(
                name: "IX_CommandTemplates_DeviceID",
                table: "CommandTemplates",
                column: "DeviceID");

            migrationBuilder.CreateIndex(
                name: "IX_CommandTemplates_LogicModes",
                table: "CommandTemplates",
                column: "LogicModes");

            migrationBuilder.CreateIndex(
                name: "IX_CommandTemplates_Type",
                table: "CommandTemplates",
                column: "Type");

            // The composite primary key starts with ConfigID, so that key cannot serve lookups by
            // DeviceID alone; this index covers them.
            migrationBuilder.CreateIndex(
                name: "IX_Configurations_DeviceID",
                table: "Configurations",
                column: "DeviceID");

            migrationBuilder.CreateIndex(
                name: "IX_Configurations_Key",
                table: "Configurations",
                column: "Key");

            migrationBuilder.CreateIndex(
                name: "IX_Configurations_Type",
                table: "Configurations",
                column: "Type");

            migrationBuilder.CreateIndex(
                name: "IX_Logics_Enabled",
                table: "Logics",
                column: "Enabled");

            migrationBuilder.CreateIndex(
                name: "IX_Logics_LogicName",
                table: "Logics",
                column: "LogicName");

            migrationBuilder.CreateIndex(
                name: "IX_Lvl1Entries_Order",
                table: "Lvl1Entries",
                column: "Order");

            migrationBuilder.CreateIndex(
                name: "IX_Lvl2Entries_Order",
                table: "Lvl2Entries",
                column: "Order");

            // Indexes on foreign key columns also let the database find dependent rows quickly
            // when it checks a restricting delete on the parent.
            migrationBuilder.CreateIndex(
                name: "IX_Lvl2Entries_UIMenuLvl1EntryID",
                table: "Lvl2Entries",
                column: "UIMenuLvl1EntryID");

            migrationBuilder.CreateIndex(
                name: "IX_Widgets_HideFromEnabledWidgets",
                table: "Widgets",
                column: "HideFromEnabledWidgets");

            migrationBuilder.CreateIndex(
                name: "IX_Widgets_PredefinedID",
                table: "Widgets",
                column: "PredefinedID");

            // This indexed column is used for lookups and has no relation to any table in this
            // schema.
            migrationBuilder.CreateIndex(
                name: "IX_Widgets_WidgetTemplateID",
                table: "Widgets",
                column: "WidgetTemplateID");

            migrationBuilder.CreateIndex(
                name: "IX_Widget2ReceiveCommands_CommandTemplateID",
                table: "Widget2ReceiveCommands",
                column: "CommandTemplateID");

            // IndexCol is indexed on its own and not together with WidgetID, so a query for one
            // widget's links sorted by IndexCol uses one index or the other, not both.
            migrationBuilder.CreateIndex(
                name: "IX_Widget2ReceiveCommands_IndexCol",
                table: "Widget2ReceiveCommands",
                column: "IndexCol");

            migrationBuilder.CreateIndex(
                name: "IX_Widget2ReceiveCommands_WidgetID",
                table: "Widget2ReceiveCommands",
                column: "WidgetID");

            migrationBuilder.CreateIndex(
                name: "IX_Widget2SendCommands_CommandTemplateID",
                table: "Widget2SendCommands",
                column: "CommandTemplateID");

            migrationBuilder.CreateIndex(
                name: "IX_Widget2SendCommands_IndexCol",
                table: "Widget2SendCommands",
                column: "IndexCol");

            migrationBuilder.CreateIndex(
                name: "IX_Widget2SendCommands_WidgetID",
                table: "Widget2SendCommands",
                column: "WidgetID");

            migrationBuilder.CreateIndex(
                name: "IX_Widget2UIMenus_Order",
                table: "Widget2UIMenus",
                column: "Order");

            migrationBuilder.CreateIndex(
                name: "IX_Widget2UIMenus_UIMenuLvl2EntryID",
                table: "Widget2UIMenus",
                column: "UIMenuLvl2EntryID");

            // Indexes WidgetID for widget-side lookups and for the restricting delete check
            // against Widgets.
            migrationBuilder.CreateIndex(
                name: "IX_Widget2UIMenus_WidgetID",
                table: "Widget2UIMenus",
                column: "WidgetID");

            migrationBuilder.CreateIndex(
                name: "IX_WidgetConfig_WidgetID",
                table: "WidgetConfig",
                column: "WidgetID");

            // WidgetTemplateConfigID gets an index but, like WidgetTemplateID, no foreign key.
            migrationBuilder.CreateIndex(
                name: "IX_WidgetConfig_WidgetTemplateConfigID",
                table: "WidgetConfig",
                column: "WidgetTemplateConfigID");
        }

        /// <summary>
        /// Drops run children first: the three link tables and WidgetConfig hold foreign keys into
        /// CommandTemplates, Widgets and Lvl2Entries, and Lvl2Entries points at Lvl1Entries, so
        /// moving a parent ahead of its dependents can fail with foreign key enforcement on.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Configurations and Logics take part in no relationships, so their place in the drop
            // order does not matter.
            migrationBuilder.DropTable(
                name: "Configurations");

            migrationBuilder.DropTable(
                name: "Logics");

            migrationBuilder.DropTable(
                name: "Widget2ReceiveCommands");

            migrationBuilder.DropTable(
                name: "Widget2SendCommands");

            migrationBuilder.DropTable(
                name: "Widget2UIMenus");

            migrationBuilder.DropTable(
                name: "WidgetConfig");

            // CommandTemplates goes only after both command link tables that reference it have
            // been dropped.
            migrationBuilder.DropTable(
                name: "CommandTemplates");

            // Dropped after Widget2UIMenus, which references it, and before Lvl1Entries, which it
            // references.
            migrationBuilder.DropTable(
                name: "Lvl2Entries");

            // Widgets is dropped after all four tables that hold a WidgetID foreign key.
            migrationBuilder.DropTable(
                name: "Widgets");

            // Lvl1Entries is referenced by Lvl2Entries, so it is dropped last.
            migrationBuilder.DropTable(
                name: "Lvl1Entries");
        }

        /// <summary>
        /// States the entity model as it stands once Up has run. Entity types are named by strings,
        /// so the description does not depend on the current model classes. Properties and keys are
        /// declared in a first pass, and the relationships come in a second pass.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the tooling version string as a model annotation; it does not change the
            // schema.
            modelBuilder
                .HasAnnotation("ProductVersion", "1.1.2");

            modelBuilder.Entity("Seltefen.Base.Models.DB.CommandTemplate", b =>
                {
                    // ValueGeneratedOnAdd matches the autoincrement column: EF leaves the key
                    // unset on insert and reads back the value the database assigned.
                    b.Property<int>("CommandTemplateID")
                        .ValueGeneratedOnAdd();

                    // IsRequired on a string corresponds to nullable: false in Up; strings without
                    // it map to nullable columns.
                    b.Property<string>("Command")
                        .IsRequired();

                    b.Property<string>("Description");

                    b.Property<string>("DeviceID");

                    b.Property<string>("LastValue");

                    // DateTime? corresponds to the nullable LastValueChanged column; a
                    // non-nullable DateTime here would disagree with Up.
                    b.Property<DateTime?>("LastValueChanged");

                    b.Property<int>("LogicModes");

                    b.Property<string>("Name")
                        .IsRequired();

                    b.Property<int>("NeededValueType");

                    b.Property<string>("NeededValueTypeDefinition");

                    b.Property<bool>("ReadOnly");

                    b.Property<string>("Type")
                        .IsRequired();

                    b.HasKey("CommandTemplateID");

                    b.HasIndex("Command");

                    b.HasIndex("DeviceID");

                    b.HasIndex("LogicModes");

                    b.HasIndex("Type");

                    b.ToTable("CommandTemplates");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Configuration", b =>
                {
                    // No ValueGeneratedOnAdd, which matches the column without autoincrement;
                    // inserts must set ConfigID themselves.
                    b.Property<int>("ConfigID");

                    // DeviceID is not marked IsRequired, but being part of the key makes it
                    // required, which matches nullable: false in Up.
                    b.Property<string>("DeviceID");

                    b.Property<string>("Key");

                    b.Property<string>("Type");

                    b.Property<string>("Value")
                        .IsRequired();

                    b.Property<string>("ValueListDB");

                    b.Property<int>("ValueType");

                    // Key order ConfigID then DeviceID must match the PK_Configurations definition
                    // in Up.
                    b.HasKey("ConfigID", "DeviceID");

                    b.HasIndex("DeviceID");

                    b.HasIndex("Key");

                    b.HasIndex("Type");

                    b.ToTable("Configurations");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.LogicEntry", b =>
                {
                    b.Property<int>("LogicID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Data");

                    b.Property<bool>("Enabled");

                    b.Property<string>("LogicName");

                    b.HasKey("LogicID");

                    b.HasIndex("Enabled");

                    b.HasIndex("LogicName");

                    b.ToTable("Logics");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.UIMenuLvl1Entry", b =>
                {
                    b.Property<int>("UIMenuLvl1EntryID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Icon");

                    b.Property<string>("MenuName")
                        .IsRequired();

                    b.Property<int>("Order");

                    b.HasKey("UIMenuLvl1EntryID");

                    b.HasIndex("Order");

                    b.ToTable("Lvl1Entries");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.UIMenuLvl2Entry", b =>
                {
                    b.Property<int>("UIMenuLvl2EntryID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Icon");

                    b.Property<string>("MenuName");

                    b.Property<int>("Order");

                    b.Property<bool>("TwoCols");

                    // int? makes the parent relationship optional, which matches the nullable
                    // column and the Restrict action in Up.
                    b.Property<int?>("UIMenuLvl1EntryID");

                    b.HasKey("UIMenuLvl2EntryID");

                    b.HasIndex("Order");

                    b.HasIndex("UIMenuLvl1EntryID");

                    b.ToTable("Lvl2Entries");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget", b =>
                {
                    b.Property<int>("WidgetID")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("HideFromEnabledWidgets");

                    b.Property<string>("PredefinedID");

                    // No relationship for WidgetTemplateID is configured below, which is why Up
                    // creates no foreign key for it.
                    b.Property<int>("WidgetTemplateID");

                    b.HasKey("WidgetID");

                    b.HasIndex("HideFromEnabledWidgets");

                    b.HasIndex("PredefinedID");

                    b.HasIndex("WidgetTemplateID");

                    b.ToTable("Widgets");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2ReceiveCommand", b =>
                {
                    b.Property<int>("W2RCID")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("CommandTemplateID");

                    b.Property<int>("IndexCol");

                    // Non-nullable int makes the Widget relationship required, matching the
                    // cascade on WidgetID in Up.
                    b.Property<int>("WidgetID");

                    b.HasKey("W2RCID");

                    b.HasIndex("CommandTemplateID");

                    b.HasIndex("IndexCol");

                    b.HasIndex("WidgetID");

                    b.ToTable("Widget2ReceiveCommands");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2SendCommand", b =>
                {
                    b.Property<int>("W2SCID")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("CommandTemplateID");

                    b.Property<int>("IndexCol");

                    b.Property<int>("WidgetID");

                    b.HasKey("W2SCID");

                    b.HasIndex("CommandTemplateID");

                    b.HasIndex("IndexCol");

                    b.HasIndex("WidgetID");

                    b.ToTable("Widget2SendCommands");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2UIMenu", b =>
                {
                    b.Property<int>("W2UIMID")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Order");

                    b.Property<int?>("UIMenuLvl2EntryID");

                    // Nullable, like UIMenuLvl2EntryID, so either side of a menu placement can be
                    // absent.
                    b.Property<int?>("WidgetID");

                    b.HasKey("W2UIMID");

                    b.HasIndex("Order");

                    b.HasIndex("UIMenuLvl2EntryID");

                    b.HasIndex("WidgetID");

                    b.ToTable("Widget2UIMenus");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.WidgetConfig", b =>
                {
                    b.Property<int>("WidgetConfigID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Value");

                    // Nullable WidgetID makes the widget relationship optional, which corresponds
                    // to Restrict rather than Cascade in Up.
                    b.Property<int?>("WidgetID");

                    // Plain required int with no relationship configured, matching the column in
                    // Up that has no foreign key.
                    b.Property<int>("WidgetTemplateConfigID");

                    b.HasKey("WidgetConfigID");

                    b.HasIndex("WidgetID");

                    b.HasIndex("WidgetTemplateConfigID");

                    b.ToTable("WidgetConfig");
                });

            // Relationships are declared after every entity has been defined, so each HasOne names
            // a type whose key is already known.
            modelBuilder.Entity("Seltefen.Base.Models.DB.UIMenuLvl2Entry", b =>
                {
                    // The parent exposes its children as Entries. Without an OnDelete call, this
                    // optional relationship corresponds to the Restrict action in Up.
                    b.HasOne("Seltefen.Base.Models.DB.UIMenuLvl1Entry", "UIMenuLvl1Entry")
                        .WithMany("Entries")
                        .HasForeignKey("UIMenuLvl1EntryID");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2ReceiveCommand", b =>
                {
                    // WithMany() without a name means that in this model CommandTemplate has no
                    // collection of its receive links. The explicit Cascade matches the cascading
                    // foreign key in Up.
                    b.HasOne("Seltefen.Base.Models.DB.CommandTemplate", "CommandTemplate")
                        .WithMany()
                        .HasForeignKey("CommandTemplateID")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Widget reaches its receive links through AssignedReceiveCommands, and
                    // deleting the widget cascades to them.
                    b.HasOne("Seltefen.Base.Models.DB.Widget", "Widget")
                        .WithMany("AssignedReceiveCommands")
                        .HasForeignKey("WidgetID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2SendCommand", b =>
                {
                    // Same shape as the receive side: no collection on CommandTemplate, and
                    // deletes cascade.
                    b.HasOne("Seltefen.Base.Models.DB.CommandTemplate", "CommandTemplate")
                        .WithMany()
                        .HasForeignKey("CommandTemplateID")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Send links hang off Widget as AssignedSendCommands and cascade with it.
                    b.HasOne("Seltefen.Base.Models.DB.Widget", "Widget")
                        .WithMany("AssignedSendCommands")
                        .HasForeignKey("WidgetID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2UIMenu", b =>
                {
                    // A second-level entry lists its placements as Widgets; without an OnDelete
                    // call, this optional relationship corresponds to Restrict.
                    b.HasOne("Seltefen.Base.Models.DB.UIMenuLvl2Entry", "UIMenuLvl2Entry")
                        .WithMany("Widgets")
                        .HasForeignKey("UIMenuLvl2EntryID");

                    // WithMany() without a name gives Widget no collection of its menu placements
                    // in this model.
                    b.HasOne("Seltefen.Base.Models.DB.Widget", "Widget")
                        .WithMany()
                        .HasForeignKey("WidgetID");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.WidgetConfig", b =>
                {
                    // HasOne with no navigation name: WidgetConfig has no reference to its widget
                    // in this model. The link runs through WidgetID and the widget's Configs
                    // collection.
                    b.HasOne("Seltefen.Base.Models.DB.Widget")
                        .WithMany("Configs")
                        .HasForeignKey("WidgetID");
                });
        }
    }
}
