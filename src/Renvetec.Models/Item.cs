/*
 * AbstractItem holds the columns shared by two tables: Item maps them to Items and
 * ItemFromNextView to ListNextView, so a property added here appears in both.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Common;

namespace Renvetec.Models
{

    public class AbstractItem
    {
        [Key]
        public Guid Id { get; set; }

        public string Title { get; set; }

        public string TitleWithoutDiacritics { get; set; }

        /// <summary>
        /// This default is schema metadata only; a new instance in code starts at 0 until set.
        /// </summary>
        [DefaultValue(int.MaxValue)]
        public int TitleInInteger { get; set; }

        public ItemType Type { get; set; }

        public string PosterHash { get; set; }

        public string BackgroundHash { get; set; }

        public DateTime Creation { get; set; }

        public DateTime Modification { get; set; }

        public SeenState SeenState { get; set; }

        public bool IsDisabled { get; set; }

        public string Position { get; set; }

        [DefaultValue(0)]
        public bool IsAllowedForChildren { get; set; }

        /// <summary>
        /// The quoted text is DateTime.MinValue in round-trip form, the same value an unset
        /// DateTime already holds in code.
        /// </summary>
        [DefaultValue("'0001-01-01T00:00:00.0000000'")]
        public DateTime LastSeen { get; set; }

        [DefaultValue("'0001-01-01T00:00:00.0000000'")]
        public DateTime DeleteFromNext { get; set; }

        public string PersonalSoundtrackId { get; set; }

        public string DefaultSoundtrackId { get; set; }

        [DefaultValue("'0001-01-01T00:00:00.0000000'")]
        public DateTime LastTimeDefaultSoundtrackChecked { get; set; }

        public string AnimatedBackgroundId { get; set; }

        [DefaultValue("'0001-01-01T00:00:00.0000000'")]
        public DateTime LastTimeAnimatedBackgroundChecked { get; set; }

        /// <summary>
        /// The declared default is 1, but a new instance in code starts with false.
        /// </summary>
        [DefaultValue(1)]
        public bool IsAnimatedBackgroundEnabled { get; set; }

        /// <summary>
        /// Here the initializer matches the attribute, so new instances and the declared default
        /// are both UnhandledValue.
        /// </summary>
        [DefaultValue(AdditionalItemType.UnhandledValue)]
        public AdditionalItemType AdditionalItem { get; set; } = AdditionalItemType.UnhandledValue;
    }

    [Table("Items")]
    public class Item : AbstractItem {}
}
