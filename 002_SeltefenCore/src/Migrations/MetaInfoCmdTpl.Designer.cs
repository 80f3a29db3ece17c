using System;
using Seltefen.Core.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Seltefen.Core.Migrations
{
    [DbContext(typeof(DBCoreContext))]
    [Migration("20180415131917_MetaInfoCmdTpl")]
    partial class MetaInfoCmdTpl
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.0.1-rtm-125");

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

                    b.Property<int>("Order");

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

                    b.Property<DateTime>("DTInserted");

                    b.Property<DateTime>("DTLastUpdate");

                    b.Property<string>("GlobalUID")
                        .HasMaxLength(38);

                    b.Property<bool>("HideFromEnabledWidgets");

                    b.Property<string>("PredefinedID");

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

                    b.Property<int>("WidgetTemplateConfigID");

                    b.HasKey("WidgetConfigID");

                    b.HasIndex("WidgetID");

                    b.HasIndex("WidgetTemplateConfigID");

                    b.ToTable("WidgetConfig");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.UIMenuLvl2Entry", b =>
                {
                    b.HasOne("Seltefen.Base.Models.DB.UIMenuLvl1Entry", "UIMenuLvl1Entry")
                        .WithMany("Entries")
                        .HasForeignKey("UIMenuLvl1EntryID");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.Widget2ReceiveCommand", b =>
                {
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
                    b.HasOne("Seltefen.Base.Models.DB.UIMenuLvl2Entry", "UIMenuLvl2Entry")
                        .WithMany("Widgets")
                        .HasForeignKey("UIMenuLvl2EntryID");

                    b.HasOne("Seltefen.Base.Models.DB.Widget", "Widget")
                        .WithMany()
                        .HasForeignKey("WidgetID");
                });

            modelBuilder.Entity("Seltefen.Base.Models.DB.WidgetConfig", b =>
                {
                    b.HasOne("Seltefen.Base.Models.DB.Widget")
                        .WithMany("Configs")
                        .HasForeignKey("WidgetID");
                });
        }
    }
}
