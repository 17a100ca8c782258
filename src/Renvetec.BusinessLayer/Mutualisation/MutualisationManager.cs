/*
 * Shares the results of a media scan with remote mutualisation repositories and reads shared
 * results back. MutualiseResultFromScas is the entry point. It checks with the server that the
 * user may mutualise, always pushes technical info, and pushes hash, name, English title, episode
 * numbers and type only when the scan edited items. Each step is awaited in turn and logged into
 * the MediaScrappedHistory. GetTypeFromMutualisation does the reverse: on automatic scans it reads
 * a shared type by hash and overwrites the item type. Hash-based steps are gated by IsHashValid,
 * and manual and automatic scans are treated differently.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer.Api;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.Common;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models.Common;
using ItemType = Renvetec.Api.Common.ItemType;
using ScraperName = Renvetec.Models.Common.ScraperName;

namespace Renvetec.BusinessLayer.Mutualisation
{
    public class MutualisationManager
    {
        /// <summary>
        /// The culture decides whether the English title step runs and supplies the culture string
        /// sent with names and titles.
        /// </summary>
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Each repository is resolved from ServiceLocator.Current by a property initializer when
        /// the manager is constructed, so the locator must be configured before any
        /// MutualisationManager is created.
        /// </summary>
        public IVideoHashToScrapedIdRepository HashRepository { get; } =
            ServiceLocator.Current.GetInstance<IVideoHashToScrapedIdRepository>();

        public IVideoNameToScrapedIdRepository NameRepository { get; } =
            ServiceLocator.Current.GetInstance<IVideoNameToScrapedIdRepository>();

        public IVideoHashToTechnicalInfoRepository HashToTechnicalInfoRepository { get; } =
            ServiceLocator.Current.GetInstance<IVideoHashToTechnicalInfoRepository>();

        public IVideoHashToSeasonEpisodeRepository HashToSeasonEpisodeRepository { get; } =
            ServiceLocator.Current.GetInstance<IVideoHashToSeasonEpisodeRepository>();

        public ICloudVideoIdToTitle CloudVideoIdToTitle { get; } =
            ServiceLocator.Current.GetInstance<ICloudVideoIdToTitle>();

        public IVideoHashToTypeRepository VideoHashToVideoType { get; } =
            ServiceLocator.Current.GetInstance<IVideoHashToTypeRepository>();

        public MutualisationManager(CultureInfo culture)
        {
            Culture = culture;
        }

        /// <summary>
        /// Verify if the user can mutualize
        /// </summary>
        /// <param name="userId">The user Id</param>
        public async Task<bool> IsUserAllowedToMutualize(Guid userId)
        {
            // A new RenvetecClient is made for each check, and the user id is sent as the AuthKey
            // together with the local server API key.
            var request = new IsUserAllowedToMutualizeRequest
            {
                ApiKey = ApiKeys.LocalServer,
                AuthKey = userId
            };

            var renvetecClient = new RenvetecClient();

            var result = await renvetecClient.IsUserAllowedToMutualize(request);

            // Any missing response, error code other than Success, or explicit refusal returns
            // false. Only a successful answer with UserAllowedToMutualize true allows sharing.
            // Exceptions from the client are not caught here.
            if (result == null || result.ErrorCode != Renvetec.Api.Common.ErrorCode.Success ||
                result.UserAllowedToMutualize == false)
                return false;

            return true;
        }

        /// <summary>
        /// The Repository opened from userPath stays open for the whole sequence of steps.
        /// Technical info is pushed for every allowed scan, but the four other steps run only if
        /// the scan analysis reports at least one edited item. They always run in the order hash
        /// and name, English title, episode number, then type. An exception in any step stops the
        /// remaining steps and is logged instead of thrown.
        /// </summary>
        public async Task MutualiseResultFromScas(UserPaths userPath, MediaScrappedHistory mediaScrappedHistory,
            ScraperName scraperName, ScanAnalyseResult scanAnalyseResult)
        {
            using (new Repository(userPath))
            {
                try
                {
                    var tasks = new List<Task>();
                    // if don't have media & user not allowed to mutualize - quit
                    if (mediaScrappedHistory == null)
                        return;

                    // A refusal, or a failed permission call, ends the process after a log line,
                    // so nothing is shared for that user.
                    if (await IsUserAllowedToMutualize(userPath.UserId) == false)
                    {
                        mediaScrappedHistory.AddLog($"Pas de mutualisation pour cette utilisateur : {userPath.UserId}");
                        return;
                    }

                    await MutualiseTechnicalInfo(mediaScrappedHistory);

                    if (scanAnalyseResult?.ItemEdited != null && scanAnalyseResult.ItemEdited.Any())
                    {
                        await MutualiseHashAndName(mediaScrappedHistory, scraperName);

                        await MutualiseMovieEnglishName(mediaScrappedHistory);

                        await MutualiseEpisodeNumber(mediaScrappedHistory);

                        await MutualiseType(mediaScrappedHistory);
                    }
                }
                catch (Exception exception)
                {
                    // The exception is logged with the user id and collection and appended to the
                    // history logs. mediaScrappedHistory is never null at this point, because a
                    // null value returns before the try body does any work.
                    LogFormater.LogMessage(LogType.Error, userPath.UserId.ToString(), userPath.Collection, exception,
                        mediaScrappedHistory.HistoryLogs);
                }
            }
        }

        /// <summary>
        /// The validity check is made on the scanned media's hash, but each request sends the hash
        /// stored on the individual information entry.
        /// </summary>
        private async Task MutualiseTechnicalInfo(MediaScrappedHistory mediaScrappedHistory)
        {
            if (!IsHashValid(mediaScrappedHistory.MediaToScrap.Hash))
                return;

            // Entries without a hash or without technical details are skipped, so an entry built
            // with null TechnicalInfo is never sent.
            foreach (var information in mediaScrappedHistory.InformationToMutualize)
                if (!string.IsNullOrEmpty(information.Hash) && information.TechnicalInformation != null)
                {
                    var request = new ConsiderAllTechnicalsInfoRequest
                    {
                        Hash = information.Hash,
                        Auto = mediaScrappedHistory.IsScanAuto,
                        TechnicalInfo = information.TechnicalInformation
                    };

                    // The response is not inspected, so a log line is added even when the remote
                    // call reports an error.
                    var result = await HashToTechnicalInfoRepository.ConsiderAllTechnicalsInfo(request);
                    mediaScrappedHistory.AddLog(
                        $"Mutualisation informations techniques : {information.TechnicalInformation.ToString()}");
                }
        }

        private async Task MutualiseEpisodeNumber(MediaScrappedHistory mediaScrappedHistory)
        {
            // Episode numbers are shared only from manual scans of TV episodes that carry at least
            // one season/episode number. Unlike the other hash steps, this step has no IsHashValid
            // check.
            if (!mediaScrappedHistory.IsScanAuto &&
                mediaScrappedHistory.MediaToScrap.ItemType == ItemType.TVShowEpisode &&
                mediaScrappedHistory.MediaToScrap.HasAnySeasonEpisodeNumber)
            {
                // The numbers are joined with underscores, so two entries a and b are sent as
                // "a_b".
                var result =
                    await HashToSeasonEpisodeRepository.ConsiderManualChoice(mediaScrappedHistory.MediaToScrap.Hash,
                        mediaScrappedHistory.MediaToScrap.SeasonEpisodeNumbers.Join("_"));

                mediaScrappedHistory.AddLog(
                    $"Mutualise le numéro d'épisode : Hash={mediaScrappedHistory.MediaToScrap.Hash} Episodes={mediaScrappedHistory.MediaToScrap.SeasonEpisodeNumbers.Join("_")}");
            }
        }

        /// <summary>
        /// Mutualisation du nom anglais
        /// </summary>
        private async Task MutualiseMovieEnglishName(MediaScrappedHistory mediaScrappedHistory)
        {
            // The two-letter check accepts any English culture: "en-US" and "en-GB" both pass,
            // while "fr-FR" returns here. The full Culture.Name, for example "en-US", is what gets
            // sent.
            if (Culture.TwoLetterISOLanguageName != "en")
                return;

            if (mediaScrappedHistory.MediaToScrap.ItemType != ItemType.Movie &&
                mediaScrappedHistory.MediaToScrap.ItemType != ItemType.TVShowEpisode)
                return;

            foreach (var information in mediaScrappedHistory.InformationToMutualize)
            {
                // Entries need both a scraper id and a non-blank title. Each one is sent with its
                // own Type, even though only movie and episode media reach this loop.
                if (information != null && !string.IsNullOrEmpty(information.ScraperId) &&
                    !string.IsNullOrWhiteSpace(information.Title))
                {
                    await CloudVideoIdToTitle.MutualizeTitleById(information.ScraperId, information.Type, Culture.Name,
                        information.Title);
                    mediaScrappedHistory.AddLog(
                        $"Mutualisation du titre anglais : Id={information.ScraperId} ScraperName={information.ScraperName.ToString()} Title={information.Title}");
                }
            }
        }

        /// <summary>
        /// Three independent blocks run here. The hash is sent as a manual or an automatic choice
        /// depending on IsScanAuto, and only when the hash is valid. The title and the file name
        /// are each sent as a manual name, and only from manual scans.
        /// </summary>
        private async Task MutualiseHashAndName(MediaScrappedHistory mediaScrappedHistory, ScraperName scraperName)
        {
            if (IsHashValid(mediaScrappedHistory.MediaToScrap.Hash))
            {
                if (!mediaScrappedHistory.IsScanAuto)
                {
                    var resultHash =
                        await HashRepository.ConsiderManualChoice(mediaScrappedHistory.MediaToScrap.Id,
                            mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.ItemType);
                    mediaScrappedHistory.AddLog(
                        $"Mutualisation manuelle du hash : Id={mediaScrappedHistory.MediaToScrap.Id} Hash={mediaScrappedHistory.MediaToScrap.Hash} ScraperName={scraperName.ToString()}");
                }
                else
                {
                    var resultHash =
                        await HashRepository.ConsiderAutoChoice(mediaScrappedHistory.MediaToScrap.Id,
                            mediaScrappedHistory.MediaToScrap.Hash, mediaScrappedHistory.MediaToScrap.ItemType);
                    mediaScrappedHistory.AddLog(
                        $"Mutualisation auto du hash : Id={mediaScrappedHistory.MediaToScrap.Id} Hash={mediaScrappedHistory.MediaToScrap.Hash} ScraperName={scraperName.ToString()}");
                }
            }

            // Title and file name go through the same ConsiderManualName call with the culture
            // string, so a manual scan with both values makes two separate name submissions for
            // the same media id.
            if (!string.IsNullOrWhiteSpace(mediaScrappedHistory.MediaToScrap.TitleForMutualisation) &&
                !mediaScrappedHistory.IsScanAuto)
            {
                var resultTitle = await NameRepository.ConsiderManualName(mediaScrappedHistory.MediaToScrap.Id,
                    mediaScrappedHistory.MediaToScrap.TitleForMutualisation, Culture.ToString(),
                    mediaScrappedHistory.MediaToScrap.ItemType);
                mediaScrappedHistory.AddLog(
                    $"Mutualisation manuelle du Titre : Id={mediaScrappedHistory.MediaToScrap.Id} ScraperName={scraperName.ToString()} Culture={Culture.ToString()} Title={mediaScrappedHistory.MediaToScrap.TitleForMutualisation}");
            }

            if (!string.IsNullOrWhiteSpace(mediaScrappedHistory.MediaToScrap.FilenameForMutualisation) &&
                !mediaScrappedHistory.IsScanAuto)
            {
                var resultTitle = await NameRepository.ConsiderManualName(mediaScrappedHistory.MediaToScrap.Id,
                    mediaScrappedHistory.MediaToScrap.FilenameForMutualisation, Culture.ToString(),
                    mediaScrappedHistory.MediaToScrap.ItemType);
                mediaScrappedHistory.AddLog(
                    $"Mutualisation manuelle du nom de fichier : Id={mediaScrappedHistory.MediaToScrap.Id} ScraperName={scraperName.ToString()} Culture={Culture.ToString()} Title={mediaScrappedHistory.MediaToScrap.FilenameForMutualisation}");
            }
        }

        /// <summary>
        /// Only manual scans push a type. For automatic scans the loop still maps each entry's type
        /// but sends nothing.
        /// </summary>
        private async Task MutualiseType(MediaScrappedHistory mediaScrappedHistory)
        {
            if (!IsHashValid(mediaScrappedHistory.MediaToScrap.Hash))
                return;

            foreach (var information in mediaScrappedHistory.InformationToMutualize)
            {
                var mediaType = Renvetec.Api.Common.MediaType.Movie;
                // Only Movie, Custom and TVShowEpisode are mapped to a MediaType, so the initial
                // Movie value is always overwritten before use.
                switch (information.Type)
                {
                    case ItemType.Movie:
                        mediaType = Renvetec.Api.Common.MediaType.Movie;
                        break;
                    case ItemType.Custom:
                        mediaType = Renvetec.Api.Common.MediaType.Custom;
                        break;
                    case ItemType.TVShowEpisode:
                        mediaType = Renvetec.Api.Common.MediaType.TVShowEpisode;
                        break;
                    default:
                        // Any other item type, for example music, skips the entry without a
                        // request or log line.
                        continue;
                }

                // The request uses the scanned media's hash, not the entry's, so several mapped
                // entries send the same hash once each.
                if (!mediaScrappedHistory.IsScanAuto)
                {
                    var resulttype =
                        await VideoHashToVideoType.ConsiderManualChoice(mediaScrappedHistory.MediaToScrap.Hash, mediaType);
                    mediaScrappedHistory.AddLog(
                        $"Mutualisation manuelle du type : Hash={mediaScrappedHistory.MediaToScrap.Hash} Type={mediaType}");
                }
            }
        }

        /// <summary>
        /// Runs only for automatic scans that have media to scrap, so a manual choice of type is
        /// never overwritten from the shared data.
        /// </summary>
        public async Task GetTypeFromMutualisation(MediaScrappedHistory mediascrappedHistory)
        {
            if (mediascrappedHistory == null || mediascrappedHistory.MediaToScrap == null ||
                mediascrappedHistory.IsScanAuto == false)
                return;
            // The lookup is made without IsHashValid, so blank or placeholder hashes are also sent
            // to the type repository.
            var result = await VideoHashToVideoType.GetVideoTypeFromHash(mediascrappedHistory.MediaToScrap.Hash);

            if (result != null && result.ErrorCode == ErrorCode.Success)
            {
                // A shared type outside the three mapped values leaves ItemType unchanged, but the
                // success log below is still written, with the two types then differing.
                switch (result.Type)
                {
                    case Renvetec.Api.Common.MediaType.Movie:
                        mediascrappedHistory.MediaToScrap.ItemType = ItemType.Movie;
                        break;
                    case Renvetec.Api.Common.MediaType.TVShowEpisode:
                        mediascrappedHistory.MediaToScrap.ItemType = ItemType.TVShowEpisode;
                        break;
                    case Renvetec.Api.Common.MediaType.Custom:
                        mediascrappedHistory.MediaToScrap.ItemType = ItemType.Custom;
                        break;
                }

                mediascrappedHistory.AddLog(
                    $"Type trouvé dans la mutualisation : Hash={mediascrappedHistory.MediaToScrap.Hash} Type mutualisé={result.Type} Type enregistré={mediascrappedHistory.MediaToScrap.ItemType}");
            }
            else
                mediascrappedHistory.AddLog(
                    $"Pas de type trouvé dans la mutualisation : Hash={mediascrappedHistory.MediaToScrap.Hash}");
        }

        /// <summary>
        /// A hash counts as usable only when it is not null or whitespace and is not the fixed
        /// sixteen-zero string.
        /// </summary>
        private bool IsHashValid(string hash)
        {
            return !String.IsNullOrWhiteSpace(hash) && hash != "0000000000000000";
        }
    }
}
