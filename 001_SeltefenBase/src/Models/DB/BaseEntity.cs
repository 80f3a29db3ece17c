/*
 * Common entity fields: a global ID of at most 38 characters and UTC timestamps set on
 * construction.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Seltefen.Base.Models.DB
{
    public class BaseEntity
    {
        [StringLength(38)]
        public string GlobalUID { get; set; }
        public DateTime DTInserted { get; set; } = DateTime.UtcNow;
        public DateTime DTLastUpdate { get; set; } = DateTime.UtcNow;
    }
}
