/*
 * Maps the RecurringTasks table, keyed by task Name, with an interval stored as a long, the last
 * run time and its result, and a disabled flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{

    [Table("RecurringTasks")]
    public class RecurringTask
    {
        [Key]
        public string Name { get; set; }
        public long TimeSpan { get; set; }
        public DateTime LastExecution { get; set; }
        public string LastResult { get; set; }
        public bool IsDisabled { get; set; }
    }
}
