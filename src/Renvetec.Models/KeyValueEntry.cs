/*
 * Maps the KeyValueEntries table: a string key, a text value and the time it last changed;
 * Entities.PrivateSetDictValue stores JSON values here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("KeyValueEntries")]
    public class KeyValueEntry
    {
        [Key]
        public string Id { get; set; }
        public string Value { get; set; }

        public DateTime LastChange { get; set; }

        /// <summary>
        /// Leaves Value null; the caller fills it.
        /// </summary>
        public static KeyValueEntry CreateKeyValueEntry(string id, DateTime lastChange)
        {
            return new KeyValueEntry
            {
                Id = id,
                LastChange = lastChange
            };
        }
    }
}
