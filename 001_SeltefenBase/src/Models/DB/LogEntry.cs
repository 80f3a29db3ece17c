/*
 * A logged value under a key with its insert time, held in optional typed columns for string,
 * decimal, integer or boolean values.
 */
namespace Seltefen.Base.Models.DB
{
    using System.ComponentModel.DataAnnotations;

    public class LogEntry
    {
        [Key] public long LogID { get; set; }

        [Required]
        public string Key { get; set; }

        public DateTime InsertDate { get; set; }

        public string ValAsStr { get; set; }

        public decimal? ValAsDec { get; set; }

        public int? ValAsInt { get; set; }

        public bool? ValAsBool { get; set; }
    }
}
