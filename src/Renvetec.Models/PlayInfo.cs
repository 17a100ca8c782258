/*
 * Maps the PlayInfos table: for a user and an item, the audio and subtitle strings and a position
 * in seconds. ItemId references Items through TriggerOnDeleteCascade.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("PlayInfos")]
    public class PlayInfo
    {
        [Key]
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        [TriggerOnDeleteCascade(typeof(Item))]
        public Guid ItemId { get; set; }

        public string Audio { get; set; }
        public string Subtitle { get; set; }

        /// <summary>
        /// Last time seen in second
        /// </summary>
        public int Position { get; set; }
    }
}
