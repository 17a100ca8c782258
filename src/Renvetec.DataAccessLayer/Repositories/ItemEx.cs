/*
 * Plain data holders with no behaviour of their own: ItemEx groups an Id with an ItemSelection of
 * item fields, an optional VideoSelection of video fields and an integer Position.
 */
namespace Renvetec.DataAccessLayer.Repositories
{
    using System;
    using System.Data.Entity;

    using Renvetec.Common.Database;
    using Renvetec.Framework;
    using Renvetec.Models;
    using Renvetec.Models.Common;

    /// <summary>
    /// Any of Item and Video may stay null, since nothing here sets them.
    /// </summary>
    public class ItemEx
    {
        public Guid Id { get; set; }

        public ItemSelection Item { get; set; }

        public VideoSelection Video { get; set; }

        /// <summary>
        /// Starts at -1, so a value of -1 means no position was ever assigned.
        /// </summary>
        public int Position { get; set; } = -1;
    }

    public class ItemSelection
    {
        public Guid Id { get; set; }

        public ItemType Type { get; set; }

        public SeenState SeenState { get; set; }

        public string PosterHash { get; set; }

        public string BackgroundHash { get; set; }

        public string Title { get; set; }

        public AdditionalItemType AdditionalItem { get; set; }

        public string TitleWithoutDiacritics { get; set; }

        public int TitleInInteger { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsAllowedForChildren { get; set; }

        /// <summary>
        /// Unlike ItemEx.Position, this position is a string.
        /// </summary>
        public string Position { get; set; }

        public DateTime Modification { get; set; }

        public DateTime Creation { get; set; }
        public string DefaultSoundtrackId { get; set; }
        public string PersonalSoundtrackId { get; set; }
        public DateTime LastTimeDefaultSoundtrackChecked { get; set; }
        public string AnimatedBackgroundId { get; set; }
        public DateTime LastTimeAnimatedBackgroundChecked { get; set; }
        public bool IsAnimatedBackgroundEnabled { get; set; }
    }

    /// <summary>
    /// Rating100, Aired and Runtime are nullable, so null here means no value rather than zero.
    /// </summary>
    public class VideoSelection
    {
        public int? Rating100 { get; set; }

        public DateTime? Aired { get; set; }

        public int? Runtime { get; set; }
        public string Path { get; set; }
        public string Container { get; set; }
        public string VideoDefinition { get; set; }
    }
}
