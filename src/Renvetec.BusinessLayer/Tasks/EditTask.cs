/*
 * Copies the edited values of one video or episode from an API Media object onto its stored item
 * and video entities. Before the technical fields are overwritten, each one is compared with the
 * stored value, and a ConsiderAllTechnicalsInfoRequest carrying only the changed values is sent,
 * keyed by the video's hash. Director and actor arrays are flattened into pipe-separated strings.
 * The return value reports whether any technical field changed, and the method does not call
 * SaveChanges itself.
 */
using Microsoft.Practices.ServiceLocation;
using System;
using System.Linq;
using System.Text;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Tasks
{
    public class EditTask
    {
        /// <summary>
        /// Incoming values; its Id selects both the item and the video entity.
        /// </summary>
        private Media _mediaInfo;
        private Repository _repository;
        private Guid[] _categories;

        public EditTask(Repository repository, Media mediaInfo, Guid[] categories = null)
        {
            this._repository = repository;
            this._mediaInfo = mediaInfo;
            this._categories = categories;
        }

        /// <summary>
        /// compare the field with the original value and update the different variable if there are differences
        /// </summary>
        /// <typeparam name="T">the type of the field we want to compare</typeparam>
        /// <param name="originalValue">the original value of the field</param>
        /// <param name="newValue">the new value of the field</param>
        /// <param name="different">tell if the original value have been updated</param>
        /// <returns></returns>
        public T UpdateIfDifferent<T>(T originalValue, T newValue, out bool different)
        {
            // different field then originalValue
            if (Object.Equals(originalValue, newValue) == false)
            {
                // Unequal values, including a null against a non-null, return the new value; for
                // example original "mkv" and new "mp4" give "mp4" with different set to true.
                different = true;
                return newValue;
            }
            else
            {
                // Equal values, including two nulls as Object.Equals treats them, return
                // default(T) rather than the shared value, so unchanged fields reach the request
                // empty.
                different = false;
                return default(T);
            }
        }

        /// <summary>
        /// compare the field with the original value and set the different variable if there are differences, keeping it set otherwise
        /// </summary>
        private T UpdateIfDifferentKeep<T>(T originalValue, T newValue, ref bool different)
        {
            bool fieldDifferent;
            T result = UpdateIfDifferent(originalValue, newValue, out fieldDifferent);
            // OR-accumulates: once any field has differed the flag stays true, so a later equal
            // field cannot clear it.
            different |= fieldDifferent;
            return result;
        }

        /// <summary>
        /// Edit one Video or one Episode
        /// </summary>
        public bool EditVideoOrEpisode()
        {
            //get the entities in the database
            var entityItem = _repository.ItemRepository.GetItem(_mediaInfo.Id);
            // Both entities are fetched with the same Id, so the item and its video row share one
            // key.
            var entityVideo = _repository.VideoRepository.GetVideo(_mediaInfo.Id);

            // The casts convert between the API and model enums by underlying value, so the two
            // enums' members must keep matching numbers.
            entityItem.SeenState = (Renvetec.Models.Common.SeenState)_mediaInfo.SeenState;
            entityItem.AdditionalItem = (Renvetec.Models.Common.AdditionalItemType)_mediaInfo.AdditionalItem;
            _repository.ItemRepository.SetItemTitle(entityItem, _mediaInfo.Title);

            entityVideo.Rating100 = _mediaInfo.Rating100;

            // Aired arrives as a tick count; when it is null the stored date is left unchanged
            // rather than cleared.
            if (_mediaInfo.Aired != null)
            {
                entityVideo.Aired = new DateTime((long)_mediaInfo.Aired);
            }
            entityVideo.Synopsis = _mediaInfo.Synopsis;
            entityVideo.Path = _mediaInfo.Path;
            // Normalize() without arguments applies Unicode form C, so composed and decomposed
            // accented paths are stored alike; a null path stays null.
            if (entityVideo.Path != null)
            {
                entityVideo.Path = entityVideo.Path.Normalize();
            }

            // The request is keyed by the hash already stored on the video, and Auto is set to
            // false.
            var considerAllTechnicalsInfoRequest = new ConsiderAllTechnicalsInfoRequest
            {
                Hash = entityVideo.Hash,
                Auto = false,
            };

            bool different = false;
            // Each comparison runs against the stored entity values, which is why the request must
            // be built before the assignments below overwrite them; afterwards every field would
            // compare equal and different would stay false.
            considerAllTechnicalsInfoRequest.TechnicalInfo = new TechnicalInfo
                                                        {
                                                            Container = UpdateIfDifferentKeep(entityVideo.Container, _mediaInfo.TechnicalInfo.Container, ref different),
                                                            Runtime = UpdateIfDifferentKeep(entityVideo.Runtime, _mediaInfo.TechnicalInfo.Runtime, ref different),
                                                            Subtitles = UpdateIfDifferentKeep(entityVideo.Subtitles, _mediaInfo.TechnicalInfo.Subtitles, ref different),
                                                            AudioChannels = UpdateIfDifferentKeep(entityVideo.AudioChannels, _mediaInfo.TechnicalInfo.AudioChannels, ref different),
                                                            AudioCodec = UpdateIfDifferentKeep(entityVideo.AudioCodec, _mediaInfo.TechnicalInfo.AudioCodec, ref different),
                                                            AudioFormatProfile = UpdateIfDifferentKeep(entityVideo.AudioFormatProfile, _mediaInfo.TechnicalInfo.AudioFormatProfile, ref different),
                                                            AudioLanguages = UpdateIfDifferentKeep(entityVideo.AudioLanguages, _mediaInfo.TechnicalInfo.AudioLanguages, ref different),
                                                            VideoAspectRatio = UpdateIfDifferentKeep(entityVideo.VideoAspectRatio, _mediaInfo.TechnicalInfo.VideoAspectRatio, ref different),
                                                            VideoColorDepth = UpdateIfDifferentKeep(entityVideo.VideoColorDepth, _mediaInfo.TechnicalInfo.VideoColorDepth, ref different),
                                                            VideoFramerate = UpdateIfDifferentKeep(entityVideo.VideoFramerate, _mediaInfo.TechnicalInfo.VideoFramerate, ref different),
                                                            VideoCodec = UpdateIfDifferentKeep(entityVideo.VideoCodec, _mediaInfo.TechnicalInfo.VideoCodec, ref different),
                                                            VideoDefinition = UpdateIfDifferentKeep(entityVideo.VideoDefinition, _mediaInfo.TechnicalInfo.VideoDefinition, ref different),
                                                            HDR = UpdateIfDifferentKeep(entityVideo.HDR, _mediaInfo.TechnicalInfo.HDR, ref different),
                                                        };

            // Resolved from the service locator rather than from _repository; it receives the
            // request with only changed fields filled.
            var videoHashToTechnicalInfoRepository = ServiceLocator.Current.GetInstance<IVideoHashToTechnicalInfoRepository>();
            videoHashToTechnicalInfoRepository.ConsiderAllTechnicalsInfo(considerAllTechnicalsInfoRequest);

            // ici on met à jour avec les infos en entrée si on ne veut pas tenir compte des préférences fichiers
            entityVideo.Runtime = _mediaInfo.TechnicalInfo.Runtime;
            entityVideo.Subtitles = _mediaInfo.TechnicalInfo.Subtitles;
            entityVideo.AudioLanguages = _mediaInfo.TechnicalInfo.AudioLanguages;
            entityVideo.AudioChannels = _mediaInfo.TechnicalInfo.AudioChannels;
            entityVideo.AudioCodec = _mediaInfo.TechnicalInfo.AudioCodec;
            entityVideo.AudioFormatProfile = _mediaInfo.TechnicalInfo.AudioFormatProfile;
            entityVideo.Container = _mediaInfo.TechnicalInfo.Container;

            entityVideo.VideoAspectRatio = _mediaInfo.TechnicalInfo.VideoAspectRatio;
            entityVideo.VideoColorDepth = _mediaInfo.TechnicalInfo.VideoColorDepth;
            entityVideo.VideoFramerate = _mediaInfo.TechnicalInfo.VideoFramerate;
            entityVideo.VideoCodec = _mediaInfo.TechnicalInfo.VideoCodec;
            entityVideo.VideoDefinition = _mediaInfo.TechnicalInfo.VideoDefinition;
            entityVideo.HDR = _mediaInfo.TechnicalInfo.HDR;

            StringBuilder builder = new StringBuilder();

            bool begin = true;
            // Null Directors leaves the stored value untouched, an empty array clears it to null,
            // and ["A", "B"] is stored as "A|B".
            if (_mediaInfo.Directors != null)
            {
                if (_mediaInfo.Directors.Length == 0)
                {
                    entityVideo.Directors = null;
                }
                else
                {
                    foreach (var director in _mediaInfo.Directors)
                    {
                        if (begin)
                        {
                            builder.Append(director);
                            begin = false;
                        }
                        else
                        {
                            builder.Append("|");
                            builder.Append(director);
                        }
                    }
                    entityVideo.Directors = builder.ToString();
                }
            }

            // Clearing the shared builder keeps director names out of the actor string, and begin
            // is reset so the first actor gets no leading pipe.
            builder.Clear();
            begin = true;
            // Same rules as for directors: null keeps the stored value, empty clears it, otherwise
            // names are joined with "|".
            if (_mediaInfo.Actors != null)
            {
                if (_mediaInfo.Actors.Length == 0)
                {
                    entityVideo.Actors = null;
                }
                else
                {
                    foreach (var actor in _mediaInfo.Actors)
                    {
                        if (begin)
                        {
                            builder.Append(actor);
                            begin = false;
                        }
                        else
                        {
                            builder.Append("|");
                            builder.Append(actor);
                        }
                    }
                    entityVideo.Actors = builder.ToString();
                }
            }

            if (_mediaInfo.Type == MediaType.TVShowEpisode)
            {
                _repository.ItemRepository.GetIdTvShow(_mediaInfo.Id);
            }

            // True only when at least one technical field differed; title, rating, dates, paths
            // and people do not affect it.
            return different;
        }
    }
}
