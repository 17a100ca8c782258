/*
 * Maps the Buttons table: each button has a Guid key, a ParentMenuId, a short Position, three
 * image hashes, a text and the Uid and Vid strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("Buttons")]
    public class Button
    {
        /// <summary>
        /// Sets only Id, ParentMenuId and Position; the hash, text, Uid and Vid properties stay
        /// null until assigned.
        /// </summary>
        public static Button CreateButton(Guid id, Guid parentMenuId, short position)
        {
            return new Button
            {
                Id = id,
                ParentMenuId = parentMenuId,
                Position = position
            };
        }

        [Key]
        public Guid Id { get; set; } 
        
        public Guid ParentMenuId { get; set; }

        public short Position { get; set; }
        public string IconHash { get; set; }
        public string BackHash { get; set; }
        public string BackRollOverHash { get; set; }
        public string Text { get; set; }
        public string Uid { get; set; }
        public string Vid { get; set; }
    }
}
