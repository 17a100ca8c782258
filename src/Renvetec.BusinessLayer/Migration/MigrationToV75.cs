/*
 * Turns on NextOnMovieOriginPageVisible, calls CreateTable<Item>(), rebuilds the ListNextView SQL
 * view with a drop-and-create script, then saves. The view lists what to watch next. For each
 * parent of Type = 1 items and each parent reached through Type = 3 links, it finds the most
 * recently seen child and picks the following one. It adds standalone Type = 1 items in SeenState
 * 2 and sorts everything by LastSeen, newest first. Every branch selects the same columns in the
 * same order, since UNION pairs columns by position.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Common.Database;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV75 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 75; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        /// <summary>
        /// In the movie part of the script, LastSeenPerGroups keeps, per parent, the latest-seen
        /// enabled Type = 1 child in SeenState 1 or 2. Its LastSeen must be after the minimum
        /// timestamp literal and not before the parent's DeleteFromNext; children with no parent
        /// link drop out because that comparison against NULL is not true. ListNextNotSeen takes,
        /// per parent, the earliest-aired child not in SeenState 1. That child is either the
        /// last-seen child itself in SeenState 2, or one aired no earlier when the last-seen state
        /// is not 2. Example: last seen aired second in state 1, unseen siblings aired third and
        /// fourth, so the third is picked.
        /// </summary>
        protected override void DoWork()
        {
            // The view script does not read this setting.
            Repository.SettingsRepository.SetDictValue(DatabaseParameters.NextOnMovieOriginPageVisible, true);
            // This call comes before the script, whose column lists name Items columns such as
            // DefaultSoundtrackId, AdditionalItem and IsAnimatedBackgroundEnabled.
            CreateTable<Item>();
           
            // In the series part, LastEpisodeSeenPerSerie finds, per parent of Type = 3 links, the
            // latest-seen enabled child in SeenState 1 or 2 with its link Position.
            // NextEpisodePerSerie then takes the lowest Position at or after it whose SeenState is
            // not 1, so a child in SeenState 2 is returned itself. Example: positions 4, 5 and 6,
            // with 5 last seen in state 1 and 6 unseen, yield 6. Under SQLite's rules, bare
            // columns beside MAX or MIN come from the row holding that extreme. LastSeen in
            // grouped rows is that latest child LastSeen, not the row's own.
            LaunchSqlRequest(@"
            DROP VIEW IF EXISTS ListNextView; 
            CREATE VIEW ListNextView AS
            WITH
                [LastSeenPerGroups] AS(
                SELECT 
                       MAX ([LastMovieSeen].[LastSeen]) AS [lastMovieSeenLastSeen], 
                       [LastMovieSeen].[Id] AS [lastMovieSeenId], 
                       [LastMovieSeen].[SeenState] AS [lastMovieSeenSeenState], 
                       [LastMovieSeenVideo].[Aired] AS [lastMovieSeenAired], 
                       [LastMovieSeenGroupe].[Id] AS [lastMovieSeenGroupeId], 
                       [LastMovieSeenGroupe].[DeleteFromNext] AS [lastMovieSeenDeleteFromNext]
                FROM   [Items] [LastMovieSeen]
                       LEFT JOIN [Videos] [LastMovieSeenVideo] ON [LastMovieSeen].[Id] = [LastMovieSeenVideo].[Id]
                       LEFT JOIN [Links] [LastMovieSeenLink] ON [LastMovieSeen].[Id] = [LastMovieSeenLink].[ChildId]
                       LEFT JOIN [Items] [LastMovieSeenGroupe] ON [LastMovieSeenLink].[ParentId] = [LastMovieSeenGroupe].[Id]
                WHERE  [LastMovieSeen].[isDisabled] = 0
                       AND [LastMovieSeen].[Type] = 1
                       AND [LastMovieSeen].[LastSeen] >= [LastMovieSeenGroupe].[DeleteFromNext]
                       AND [LastMovieSeen].[LastSeen] > '0001-01-01T00:00:00.0000000'
                       AND ([LastMovieSeen].[SeenState] = 1
                       OR  [LastMovieSeen].[SeenState] = 2)
                GROUP  BY [LastMovieSeenLink].[ParentId]
              ),
              [ListNextNotSeen] AS(
                SELECT 
                       MIN ([nextMovieNotSeenVideo].[Aired]), 
                       [nextMovieNotSeen].[Id], 
                       [nextMovieNotSeen].[Title], 
                       [nextMovieNotSeen].[TitleWithoutDiacritics], 
                       [nextMovieNotSeen].[TitleInInteger], 
                       [nextMovieNotSeen].[Type], 
                       [nextMovieNotSeen].[PosterHash], 
                       [nextMovieNotSeen].[BackgroundHash], 
                       [nextMovieNotSeen].[Creation], 
                       [nextMovieNotSeen].[Modification], 
                       [nextMovieNotSeen].[SeenState], 
                       [nextMovieNotSeen].[IsDisabled], 
                       [nextMovieNotSeen].[Position], 
                       [nextMovieNotSeen].[IsAllowedForChildren], 
                       [LastSeenPerGroups].[lastMovieSeenLastSeen] AS [LastSeen], 
                       [nextMovieNotSeen].[DeleteFromNext]
                FROM   [Items] [nextMovieNotSeen]
                       INNER JOIN [Videos] [nextMovieNotSeenVideo] ON [nextMovieNotSeen].[Id] = [nextMovieNotSeenVideo].[Id]
                       INNER JOIN [Links] [nextMovieNotSeenLink] ON [nextMovieNotSeen].[Id] = [nextMovieNotSeenLink].[ChildId]
                       INNER JOIN [LastSeenPerGroups] ON [nextMovieNotSeenLink].[ParentId] = [LastSeenPerGroups].[lastMovieSeenGroupeId]
                WHERE  [nextMovieNotSeen].[isDisabled] = 0
                       AND [nextMovieNotSeen].[Type] = 1
                       AND [nextMovieNotSeen].[SeenState] != 1
                       AND (([nextMovieNotSeen].[Id] = [LastSeenPerGroups].[lastMovieSeenId]
                       AND [nextMovieNotSeen].[SeenState] = 2)
                       OR  ([nextMovieNotSeenVideo].[Aired] >= [LastSeenPerGroups].[lastMovieSeenAired]
                       AND [LastSeenPerGroups].[lastMovieSeenSeenState] != 2))
                GROUP  BY [nextMovieNotSeenLink].[ParentId]
              ),
              [MovieNotInGroupInProgress] AS(
                SELECT *
                FROM   [Items] [MovieInProgress]
                       LEFT JOIN [Links] ON [MovieInProgress].[Id] = [Links].[ChildId]
                WHERE  [MovieInProgress].[isDisabled] = 0
                       AND [MovieInProgress].[SeenState] = 2
                       AND [MovieInProgress].[DeleteFromNext] <= [MovieInProgress].[LastSeen]
                       AND [MovieInProgress].[Type] = 1
                       AND [Links].[Id] IS NULL
              ),
              [ListNextMovie] AS(
                SELECT 
                       [Id], 
                       [Title], 
                       [TitleWithoutDiacritics], 
                       [TitleInInteger], 
                       [Type], 
                       [PosterHash], 
                       [BackgroundHash], 
                       [Creation], 
                       [Modification], 
                       [SeenState], 
                       [IsDisabled], 
                       [Position], 
                       [IsAllowedForChildren], 
                       [LastSeen], 
                       [DeleteFromNext],
                       [DefaultSoundtrackId],
                       [PersonalSoundtrackId],
                       [LastTimeDefaultSoundtrackChecked],
                       [AdditionalItem],
                       [AnimatedBackgroundId],
                       [LastTimeAnimatedBackgroundChecked],
                       [IsAnimatedBackgroundEnabled]
                FROM   [MovieNotInGroupInProgress]
                WHERE  [MovieNotInGroupInProgress].[Id] IS NOT NULL
                UNION ALL
                SELECT 
                       [Items].[Id], 
                       [Items].[Title], 
                       [Items].[TitleWithoutDiacritics], 
                       [Items].[TitleInInteger], 
                       [Items].[Type], 
                       [Items].[PosterHash], 
                       [Items].[BackgroundHash], 
                       [Items].[Creation], 
                       [Items].[Modification], 
                       [Items].[SeenState], 
                       [Items].[IsDisabled], 
                       [Items].[Position], 
                       [Items].[IsAllowedForChildren], 
                       [ListNextNotSeen].[LastSeen], 
                       [Items].[DeleteFromNext],
                       [Items].[DefaultSoundtrackId],
                       [Items].[PersonalSoundtrackId],
                       [Items].[LastTimeDefaultSoundtrackChecked],
                       [Items].[AdditionalItem],
                       [Items].[AnimatedBackgroundId],
                       [Items].[LastTimeAnimatedBackgroundChecked],
                       [Items].[IsAnimatedBackgroundEnabled]
                FROM   [Items]
                       INNER JOIN [ListNextNotSeen] ON [Items].[Id] = [ListNextNotSeen].[Id] -- Répare un problème mystérieux d'une façon mystérieuse
                WHERE  [Items].[Id] IS NOT NULL
              ),
                [LastEpisodeSeenPerSerie] AS(
                SELECT 
                       MAX ([LastEpisodeSeen].[LastSeen]) AS [MaxLastSeen], 
                       LastEpisodeSeen.Id AS LastEpisodeSeenId,
                       LastEpisodeSeenLink.Position AS LastEpisodeSeenPosition,
                       LastEpisodeSeenSerie.DeleteFromNext AS LastEpisodeSeenDeleteFromNext,
                       [LastEpisodeSeenLink].[ParentId] AS LastEpisodeSeenSerieId
                FROM   [Items] [LastEpisodeSeen]
                INNER JOIN Links LastEpisodeSeenLink ON LastEpisodeSeen.Id = LastEpisodeSeenLink.ChildId AND LastEpisodeSeenLink.Type = 3
                INNER JOIN [Items] [LastEpisodeSeenSerie] ON [LastEpisodeSeenLink].[ParentId] = [LastEpisodeSeenSerie].[Id]
                WHERE  [LastEpisodeSeen].[isDisabled] = 0
                       AND [LastEpisodeSeen].[LastSeen] >= [LastEpisodeSeenSerie].[DeleteFromNext]
                       AND [LastEpisodeSeen].[LastSeen] > '0001-01-01T00:00:00.0000000'
                       AND ([LastEpisodeSeen].[SeenState] = 1
                       OR  [LastEpisodeSeen].[SeenState] = 2)
                GROUP  BY [LastEpisodeSeenLink].[ParentId]
              ),
              [NextEpisodePerSerie] AS(
                SELECT 
                       MIN ([EpisodeLinks].[Position]), 
                       *
                FROM   [Items] [Episode]
                       INNER JOIN Links EpisodeLinks ON Episode.Id = EpisodeLinks.ChildId AND EpisodeLinks.Type = 3
                       INNER JOIN [LastEpisodeSeenPerSerie] [LastEpisode] ON [EpisodeLinks].[ParentId] = [LastEpisode].[LastEpisodeSeenSerieId]
                WHERE  [Episode].[isDisabled] = 0
                       AND EpisodeLinks.Position >= LastEpisode.LastEpisodeSeenPosition
                       AND [Episode].[SeenState] != 1
                GROUP  BY [EpisodeLinks].ParentId
              ),
              [ListNextSerie] AS(
                SELECT 
                       [Items].[Id], 
                       [Items].[Title], 
                       [Items].[TitleWithoutDiacritics], 
                       [Items].[TitleInInteger], 
                       [Items].[Type], 
                       [Items].[PosterHash], 
                       [Items].[BackgroundHash], 
                       [Items].[Creation], 
                       [Items].[Modification], 
                       [Items].[SeenState], 
                       [Items].[IsDisabled], 
                       [Items].[Position], 
                       [Items].[IsAllowedForChildren], 
                       NextEpisodePerSerie.[MaxLastSeen] AS [LastSeen],
                       [Items].[DeleteFromNext],
                       [Items].[DefaultSoundtrackId],
                       [Items].[PersonalSoundtrackId],
                       [Items].[LastTimeDefaultSoundtrackChecked],
                       [Items].[AdditionalItem],
                       [Items].[AnimatedBackgroundId],
                       [Items].[LastTimeAnimatedBackgroundChecked],
                       [Items].[IsAnimatedBackgroundEnabled]
                    FROM   [Items]
                       INNER JOIN [NextEpisodePerSerie] ON [Items].[Id] = [NextEpisodePerSerie].[Id] -- Répare un problème mystérieux d'une façon mystérieuse
                WHERE  [Items].[Id] IS NOT NULL
              )
            SELECT *
            FROM   [ListNextSerie]
            UNION
            SELECT *
            FROM   [ListNextMovie]
            ORDER  BY [LastSeen] desc;
            ");
            // In the script above, MovieNotInGroupInProgress keeps enabled Type = 1 items in
            // SeenState 2 that have no Links row as a child and whose DeleteFromNext is not after
            // LastSeen. ListNextMovie joins these to the grouped picks with UNION ALL. The outer
            // query merges that with ListNextSerie using UNION, which drops rows equal in every
            // column, and orders by LastSeen descending.
            Repository.SaveChanges();
        }
    }
}
