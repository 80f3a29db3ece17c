/*
 * Schema migration for the EF Core context DBCoreContext that gives the AuthUsers table three
 * optional push-token columns. Up adds a device string, an encrypted token string and a
 * last-update timestamp. All three are nullable, so existing user rows simply get NULL. Down drops
 * the same three columns and discards any values stored in them. BuildTargetModel describes the
 * full model as it stands once Up has run: the entity, key, index and relationship definitions for
 * DBCoreContext, with entities named by string.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Seltefen.Core.Service;

namespace Seltefen.Core.Migrations
{
    /// <summary>
    /// Ties the migration to DBCoreContext, so the EF tools only apply it to databases managed
    /// through that context.
    /// </summary>
    [DbContext(typeof(DBCoreContext))]
    [Migration("20180710134005_AddedPushToken")]
    public class AddedPushToken : Migration
    {
        /// <summary>
        /// Runs when the database is moved forward past this migration. It only adds columns, so no
        /// existing value is changed.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // With nullable: true the column can be added to a table that already has rows,
            // without a default value. Every existing user starts with NULL here.
            migrationBuilder.AddColumn<string>(
                name: "PushTokenDevice",
                table: "AuthUsers",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PushTokenEncrypted",
                table: "AuthUsers",
                nullable: true);

            // Nullable to match the DateTimeOffset? property in the target model below. A user
            // without a registered token keeps NULL, unlike the required PasswordLastUpdate.
            migrationBuilder.AddColumn<DateTimeOffset>(
                name: "PushTokenLastUpdate",
                table: "AuthUsers",
                nullable: true);
        }

        /// <summary>
        /// Reverses Up. Rolling back deletes the columns and the stored push tokens with them, and
        /// running Up again does not bring them back.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No key or index in the model refers to these three columns, so the drops are
            // independent and their order does not matter.
            migrationBuilder.DropColumn(
                name: "PushTokenDevice",
                table: "AuthUsers");

            migrationBuilder.DropColumn(
                name: "PushTokenEncrypted",
                table: "AuthUsers");

            migrationBuilder.DropColumn(
                name: "PushTokenLastUpdate",
                table: "AuthUsers");
        }

        /// <summary>
        /// Snapshot of the whole model after this migration. Up and Down do not read it, but it has
        /// to describe the same AuthUsers columns that Up creates so that the snapshot and the
        /// schema agree.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the tooling version that generated this snapshot. It is metadata only and
            // does not shape any table.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.0.3-rtm-10026");

            // Entities are named by string rather than by CLR type, so the snapshot does not
            // depend on the current model classes compiling or keeping these names.
            modelBuilder.Entity("Seltefen.Base.Models.DB.AuthRole", b =>
                {
                    // ValueGeneratedOnAdd marks the key as database-generated, so an insert leaves
                    // it unset and reads the new value back.
                    b.Property<int>("AuthRoleID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    // GlobalUID is capped at 38 characters on every entity in this snapshot. It
                    // has no index or uniqueness rule, so the database accepts duplicate values.
                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<bool>("IsReadOnly");

                    b.Property<string>("Rolename")
                        .IsRequired();

                    b.HasKey("AuthRoleID");

                    b.ToTable("AuthRoles");
                });

            // AuthUser is configured twice, here and in the relationship section below. EF merges
            // the two calls for the same name into one entity.
            modelBuilder.Entity("Seltefen.Base.Models.DB.AuthUser", b =>
                {
                    b.Property<int>("AuthUserID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<bool>("DenyCloudAccess");

                    b.Property<string>("Email");

                    b.Property<string>("Fullname");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<bool>("IsInitial");

                    b.Property<string>("PasswordHash")
                        .IsRequired();

                    b.Property<DateTimeOffset>("PasswordLastUpdate");

                    b.Property<string>("PasswordSalt")
                        .IsRequired();

                    // These three properties mirror the AddColumn calls in Up. Their types and
                    // nullability must stay in step with those calls.
                    b.Property<string>("PushTokenDevice");

                    b.Property<string>("PushTokenEncrypted");

                    b.Property<DateTimeOffset?>("PushTokenLastUpdate");

                    // Nullable, so a user may exist without a role. The foreign key on this column
                    // is declared in the relationship section.
                    b.Property<int?>("RoleAuthRoleID");

                    b.Property<int>("State");

                    b.Property<string>("Username")
                        .IsRequired();

                    b.HasKey("AuthUserID");

                    b.HasIndex("RoleAuthRoleID");

                    // The unique index makes the database reject a second user with an equal
                    // Username. Inserting a duplicate fails with a database error at save time.
                    b.HasIndex("Username")
                        .IsUnique();

                    b.ToTable("AuthUsers");
                });

            // CommandTemplate declares no foreign keys of its own. It is the required target of
            // the two widget command link tables.
            modelBuilder.Entity("Seltefen.Base.Models.DB.CommandTemplate", b =>
                {
                    b.Property<int>("CommandTemplateID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Command")
                        .IsRequired();

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("Description");

                    b.Property<string>("DeviceID");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<string>("LastValue");

                    b.Property<DateTime?>("LastValueChanged");

                    b.Property<int>("LogicModes");

                    b.Property<string>("MetaA");

                    b.Property<string>("MetaB");

                    b.Property<string>("MetaC");

                    b.Property<string>("MetaD");

                    b.Property<string>("MetaOptions");

                    b.Property<string>("Name")
                        .IsRequired();

                    b.Property<int>("NeededValueType");

                    b.Property<string>("NeededValueTypeDefinition");

                    b.Property<bool>("ReadOnly");

                    b.Property<string>("Type")
                        .IsRequired();

                    b.HasKey("CommandTemplateID");

                    // Command, DeviceID, LogicModes and Type are indexed but not unique, so
                    // several templates can share any of these values.
                    b.HasIndex("Command");

                    b.HasIndex("DeviceID");

                    b.HasIndex("LogicModes");

                    b.HasIndex("Type");

                    b.ToTable("CommandTemplates");
                });

            // This is the only entity here whose key is not generated. The caller must set both
            // parts of the composite key before inserting.
            modelBuilder.Entity("Seltefen.Base.Models.DB.Configuration", b =>
                {
                    b.Property<int>("ConfigID");

                    b.Property<string>("DeviceID");

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<string>("Key");

                    b.Property<string>("Type");

                    b.Property<string>("Value")
                        .IsRequired();

                    b.Property<string>("ValueListDB");

                    b.Property<int>("ValueType");

                    // DeviceID is part of the key, so it is not nullable, and one ConfigID can
                    // repeat across devices. For example, (1, "A") and (1, "B") are distinct rows.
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

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("Data");

                    b.Property<bool>("Enabled");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<string>("LogicName");

                    b.HasKey("LogicID");

                    b.HasIndex("Enabled");

                    b.HasIndex("LogicName");

                    b.ToTable("Logics");
                });

            // roleIDs is one plain string column with no foreign key to AuthRole, so the database
            // does not check that the listed roles exist.
            modelBuilder.Entity("Seltefen.Base.Models.DB.UIMenuLvl1Entry", b =>
                {
                    b.Property<int>("UIMenuLvl1EntryID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<string>("Icon");

                    b.Property<string>("MenuName")
                        .IsRequired();

                    // Order is indexed on both menu levels and on Widget2UIMenu, but never unique,
                    // so two entries can share a position.
                    b.Property<int>("Order");

                    b.Property<string>("roleIDs");

                    b.HasKey("UIMenuLvl1EntryID");

                    b.HasIndex("Order");

                    b.ToTable("Lvl1Entries");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.UIMenuLvl2Entry", b =>
                {
                    b.Property<int>("UIMenuLvl2EntryID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<string>("Icon");

                    b.Property<string>("MenuName");

                    b.Property<int>("Order");

                    b.Property<bool>("TwoCols");

                    // Nullable, so a second-level entry can exist without a parent. Its link to
                    // UIMenuLvl1Entry.Entries is declared below.
                    b.Property<int?>("UIMenuLvl1EntryID");

                    b.Property<string>("roleIDs");

                    b.HasKey("UIMenuLvl2EntryID");

                    b.HasIndex("Order");

                    b.HasIndex("UIMenuLvl1EntryID");

                    b.ToTable("Lvl2Entries");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget", b =>
                {
                    b.Property<int>("WidgetID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<bool>("HideFromEnabledWidgets");

                    b.Property<string>("MetaOptions");

                    b.Property<string>("PredefinedID");

                    // WidgetTemplateID is indexed but no relationship in this model uses it, so no
                    // foreign key constrains its value.
                    b.Property<int>("WidgetTemplateID");

                    b.Property<string>("roleIDs");

                    b.HasKey("WidgetID");

                    b.HasIndex("HideFromEnabledWidgets");

                    b.HasIndex("PredefinedID");

                    b.HasIndex("WidgetTemplateID");

                    b.ToTable("Widgets");
                });

            // The surrogate key W2RCID and the lack of a unique index over WidgetID and
            // CommandTemplateID mean the same widget and template pair can be stored more than
            // once.
            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2ReceiveCommand", b =>
                {
                    b.Property<int>("W2RCID")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("CommandTemplateID");

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<int>("IndexCol");

                    b.Property<int>("WidgetID");

                    b.HasKey("W2RCID");

                    b.HasIndex("CommandTemplateID");

                    b.HasIndex("IndexCol");

                    b.HasIndex("WidgetID");

                    b.ToTable("Widget2ReceiveCommands");
                });

            // Same columns and indexes as Widget2ReceiveCommand, kept in a separate table.
            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2SendCommand", b =>
                {
                    b.Property<int>("W2SCID")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("CommandTemplateID");

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<int>("IndexCol");

                    b.Property<int>("WidgetID");

                    b.HasKey("W2SCID");

                    b.HasIndex("CommandTemplateID");

                    b.HasIndex("IndexCol");

                    b.HasIndex("WidgetID");

                    b.ToTable("Widget2SendCommands");
                });

            // Both foreign keys on this link table are nullable, so a row may point at no menu
            // entry, no widget, or neither.
            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2UIMenu", b =>
                {
                    b.Property<int>("W2UIMID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<int>("Order");

                    b.Property<int?>("UIMenuLvl2EntryID");

                    b.Property<int?>("WidgetID");

                    b.Property<string>("roleIDs");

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

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<string>("Value");

                    b.Property<int?>("WidgetID");

                    // Required and indexed, but not tied to any entity here, so the database does
                    // not check it.
                    b.Property<int>("WidgetTemplateConfigID");

                    b.HasKey("WidgetConfigID");

                    b.HasIndex("WidgetID");

                    b.HasIndex("WidgetTemplateConfigID");

                    b.ToTable("WidgetConfig");
                });

            // The relationship section reopens entities already described above and only adds
            // foreign keys. Every key column it uses must already be declared as a property.
            modelBuilder.Entity("Seltefen.Base.Models.DB.AuthUser", b =>
                {
                    // No OnDelete is given for this optional relationship, so EF's default for
                    // optional keys applies rather than a cascade. The unnamed WithMany() gives
                    // AuthRole no collection of its users.
                    b.HasOne("Seltefen.Base.Models.DB.AuthRole", "Role")
                        .WithMany()
                        .HasForeignKey("RoleAuthRoleID");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.UIMenuLvl2Entry", b =>
                {
                    // WithMany("Entries") names the collection on UIMenuLvl1Entry that holds its
                    // child entries, which makes the relationship navigable from both sides.
                    b.HasOne("Seltefen.Base.Models.DB.UIMenuLvl1Entry", "UIMenuLvl1Entry")
                        .WithMany("Entries")
                        .HasForeignKey("UIMenuLvl1EntryID");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2ReceiveCommand", b =>
                {
                    // Both keys are required and cascading, so deleting a CommandTemplate or a
                    // Widget also deletes every receive link that points at it.
                    b.HasOne("Seltefen.Base.Models.DB.CommandTemplate", "CommandTemplate")
                        .WithMany()
                        .HasForeignKey("CommandTemplateID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("Seltefen.Base.Models.DB.Widget", "Widget")
                        .WithMany("AssignedReceiveCommands")
                        .HasForeignKey("WidgetID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2SendCommand", b =>
                {
                    // As with receive links, removing either end deletes the matching send link
                    // rows.
                    b.HasOne("Seltefen.Base.Models.DB.CommandTemplate", "CommandTemplate")
                        .WithMany()
                        .HasForeignKey("CommandTemplateID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("Seltefen.Base.Models.DB.Widget", "Widget")
                        .WithMany("AssignedSendCommands")
                        .HasForeignKey("WidgetID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2UIMenu", b =>
                {
                    // A menu entry reaches its rows through its Widgets collection. The unnamed
                    // WithMany() below gives Widget no collection of its menu placements.
                    b.HasOne("Seltefen.Base.Models.DB.UIMenuLvl2Entry", "UIMenuLvl2Entry")
                        .WithMany("Widgets")
                        .HasForeignKey("UIMenuLvl2EntryID");

                    b.HasOne("Seltefen.Base.Models.DB.Widget", "Widget")
                        .WithMany()
                        .HasForeignKey("WidgetID");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.WidgetConfig", b =>
                {
                    // HasOne has no navigation name, so WidgetConfig has no property that points
                    // back at its Widget. Only Widget.Configs exposes the relationship, through
                    // the nullable WidgetID.
                    b.HasOne("Seltefen.Base.Models.DB.Widget")
                        .WithMany("Configs")
                        .HasForeignKey("WidgetID");
                });
        }
    }
}
