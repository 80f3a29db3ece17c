/*
 * Inserts a command template into the core database or updates the one already there, matching on
 * Type, Command and DeviceID. An unmatched template is added as given. A matched row has its
 * descriptive fields copied from the caller's object, and its stored last value too when
 * updateLastValue is true. In that case the shared last-value cache entry for that row is also
 * dropped, so readers see the stored value. All changes go out in one SaveChanges call before the
 * database context is disposed.
 */
namespace Seltefen.Base.Helper
{
    using System;
    using System.Linq;
    using Interfaces;
    using Models.DB;

    public class CommandTemplateUtils
    {
        private ISeltefenService _service;

        public CommandTemplateUtils(ISeltefenService service)
        {
            _service = service;
        }

        public void SaveOrUpdateCmdTpl(CommandTemplate ctpl, bool updateLastValue = false)
        {
            using (var c = _service.GetCoreDatabase())
            {
                // FirstOrDefault picks a single row, so if several rows share this key only one of
                // them is updated.
                var cBDTpl = c.CommandTemplates
                    .Where(x => x.Type == ctpl.Type && x.Command == ctpl.Command && x.DeviceID == ctpl.DeviceID)
                    .FirstOrDefault();

                if (cBDTpl == null)
                {
                    // The caller's own instance is added rather than a copy, so it becomes tracked
                    // by this context.
                    cBDTpl = ctpl;
                    c.CommandTemplates.Add(cBDTpl);
                }
                else
                {
                    cBDTpl.Command = ctpl.Command;
                    cBDTpl.Description = ctpl.Description;
                    cBDTpl.Name = ctpl.Name;
                    cBDTpl.NeededValueType = ctpl.NeededValueType;
                    cBDTpl.NeededValueTypeDefinition = ctpl.NeededValueTypeDefinition;
                    cBDTpl.Type = ctpl.Type;
                    cBDTpl.ReadOnly = ctpl.ReadOnly;

                    // A null GlobalUID on the incoming template keeps the stored one instead of
                    // clearing it.
                    if (ctpl.GlobalUID != null)
                        cBDTpl.GlobalUID = ctpl.GlobalUID;

                    if (updateLastValue)
                    {
                        cBDTpl.LastValue = ctpl.LastValue;
                        cBDTpl.LastValueChanged = ctpl.LastValueChanged;
                        // An unflushed cached value would hide this one and later overwrite it.
                        CommandTemplate.LastValueCache.TryRemove(cBDTpl.CommandTemplateID, out _);
                    }
                }

                c.SaveChanges();
            }
        }
    }
}
