using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Common;

namespace Renvetec.Models
{
    /// <summary>
    /// Mapped to the singular table name Module.
    /// </summary>
    [Table("Module")]
    public class Module
    {
        [Key]
        public Guid Id { get; set; }

        //It represent all module that could be put by default or an empty position
        public DateTime Default { get; set; }

        /// <summary>
        /// short limits positions to -32768..32767.
        /// </summary>
        public short Position { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>
        /// This boolean is true if the module has not existing equivalent module in other apk
        /// </summary>
        public bool IsLegacy { get; set; }
        public bool CanBeInShowcase { get; set; }
        public ModuleActionType Action { get; set; }
    }
}
