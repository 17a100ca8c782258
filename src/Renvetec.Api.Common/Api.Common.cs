/*
 * Declares the data classes, grouped by namespace, for media items, menus and buttons, categories,
 * settings, query filters, licence data and result objects. Most are property bags that
 * serializers fill and read, and they hold no logic of their own. Three carry behaviour:
 * Button.FillFrom copies every public property from another Button through a cached reflection
 * array, TechnicalInfo formats itself and fills its own gaps from a second instance, and
 * CloudServerAttributionHelper builds a list of host names from a Version. The filter classes only
 * record the arguments given to their constructors.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renvetec.Api.Common{
	/// <summary>
	/// MarketItem
	/// </summary>
	public class MarketItem
	{
		public Guid Id { get; set; }

		public string Code { get; set; }

		public Int32 MarketType { get; set; }

		/// <summary>
		/// VirtualPrice is an integer kept apart from the decimal Price below; nothing here
		/// converts one into the other, so each must be set on its own.
		/// </summary>
		public Int32 VirtualPrice { get; set; }

		public Decimal Price { get; set; }

		/// <summary>
		/// One entry per language, each pairing a Language string with its Description text;
		/// nothing initialises the array, so it is null until assigned.
		/// </summary>
		public MarketItemDescription[] Descriptions { get; set; }

		public string MediumTitle { get; set; }

		public string MediumId { get; set; }
	}

	/// <summary>
	/// MarketItemDescription
	/// </summary>
	public class MarketItemDescription
	{
		public string Language { get; set; }

		public string Description { get; set; }
	}

	/// <summary>
	/// TokenDetails
	/// </summary>
	public class TokenDetails
	{
		public string Token { get; set; }

		public string Product { get; set; }

		/// <summary>
		/// The date is a plain string rather than a DateTime, so its format is whatever the
		/// producer wrote; TokenHistoryInfo.Date follows the same convention.
		/// </summary>
		public string Date { get; set; }

		public Guid InvoiceId { get; set; }

		public Guid UserId { get; set; }

		public string Email { get; set; }

		public string MacAddress { get; set; }

		public string TeamViewerId { get; set; }

		/// <summary>
		/// Each entry records a Date, an Action, an InvoiceId and an EmailAddress; the array is
		/// null until assigned.
		/// </summary>
		public TokenHistoryInfo[] TokenHistories { get; set; }
	}

	/// <summary>
	/// Episode
	/// </summary>
	public class Episode
	{
		public string EpisodeName { get; set; }

		public Int32 EpisodeNumber { get; set; }

		public Int32 SeasonNumber { get; set; }
	}

	/// <summary>
	/// MediaPathHash
	/// </summary>
	public class MediaPathHash
	{
		public string Hash { get; set; }

		public string Path { get; set; }

		/// <summary>
		/// The name starts with a lower-case letter, and serializers that use property names as
		/// written, as Json.NET does by default, emit it that way.
		/// </summary>
		public MediaType mediaType { get; set; }
	}

	/// <summary>
	/// ModuleButton
	/// </summary>
	public class ModuleButton
	{
		public Guid Id { get; set; }

		public string Icon { get; set; }

		public ModuleActionType Action { get; set; }

		public string Text { get; set; }

		public bool IsDisabled { get; set; }

		public bool IsLegacy { get; set; }

		public Int64 Default { get; set; }

		public Int16 Position { get; set; }

		public bool Showcasable { get; set; }
	}

	/// <summary>
	/// ButtonRefresh
	/// </summary>
	public class ButtonRefresh
	{
		public Button Button { get; set; }

		public RefreshAction[] ActionsToPerform { get; set; }
	}

	/// <summary>
	/// LinkCategory
	/// </summary>
	public class LinkCategory
	{
		public Guid ItemId { get; set; }

		public Guid[] ListCategoryLinked { get; set; }
	}

	/// <summary>
	/// MoveCategory
	/// </summary>
	public class MoveCategory
	{
		public Guid Id { get; set; }

		public Int32 Position { get; set; }
	}

	/// <summary>
	/// Category
	/// </summary>
	public class Category
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public CategoryType Type { get; set; }

		public string IconHash { get; set; }

		public string BackIconHash { get; set; }

		public string BackRollOverIconHash { get; set; }

		public bool IsDisabled { get; set; }
	}

	/// <summary>
	/// Change
	/// </summary>
	public class Change
	{
		public Guid Id { get; set; }

		public ChangeType ChangeType { get; set; }

		public ElementType ElementType { get; set; }

		public Guid ElementId { get; set; }

		/// <summary>
		/// This class uses DateTime, whereas several classes here keep times as Int64 values, such
		/// as Notification.Creation and PutItem.Creation; no conversion between the two forms
		/// exists in this file.
		/// </summary>
		public DateTime DateTime { get; set; }
	}

	/// <summary>
	/// Menu
	/// </summary>
	public class Menu
	{
		public Guid Id { get; set; }

		public MenuCode Code { get; set; }

		public MenuName Name { get; set; }

		public string Title { get; set; }

		public string Background { get; set; }

		public bool HasPlaylist { get; set; }

		public Button[] Buttons { get; set; }

		/// <summary>
		/// Count is its own field and is not derived from the Buttons array, so the two can differ
		/// unless the producer keeps them aligned.
		/// </summary>
		public Int32 Count { get; set; }
	}

	/// <summary>
	/// Soundtrack
	/// </summary>
	public class Soundtrack
	{
		public string UserId { get; set; }

		public string ScrapperId { get; set; }

		public string SoundtrackId { get; set; }

		public bool IsChecked { get; set; }

		public string Comment { get; set; }

		public string OriginalTitle { get; set; }

		public Int64 LastModification { get; set; }

		public bool IsDeleted { get; set; }

		public bool IsCorrupted { get; set; }
	}

	/// <summary>
	/// Folder
	/// </summary>
	public class Folder
	{
		public FolderType Type { get; set; }

		public string Path { get; set; }

		public string Host { get; set; }

		public string Domain { get; set; }

		public string UserName { get; set; }

		public string UserCryptedPassword { get; set; }

		public string VolumeLabel { get; set; }

		public Guid StorageId { get; set; }
	}

	/// <summary>
	/// Group
	/// </summary>
	public class Group
	{
		public Guid Id { get; set; }

		public string Title { get; set; }
	}

	/// <summary>
	/// HashPicture
	/// </summary>
	public class HashPicture
	{
		public Guid ApiKey { get; set; }

		public Guid AuthKey { get; set; }

		public string Collection { get; set; }

		public string Hash { get; set; }

		public bool NewItem { get; set; }

		public PictureType PictureType { get; set; }

		public Guid ItemId { get; set; }
	}

	/// <summary>
	/// Media
	/// </summary>
	public class Media
	{
		public Guid Id { get; set; }

		public string Path { get; set; }

		public string Title { get; set; }

		public Guid AlbumId { get; set; }

		public string Poster { get; set; }

		public string Background { get; set; }

		public MediaType Type { get; set; }

		public SeenState SeenState { get; set; }

		public bool AllowedForChildren { get; set; }

		public Int32 Episode { get; set; }

		public Int32 Season { get; set; }

		public string TvShowName { get; set; }

		public string Synopsis { get; set; }

		public Int32 Rating100 { get; set; }

		/// <summary>
		/// A nullable Int64, as in Button.Aired, while PutVideo.Aired is a nullable DateTime; a
		/// missing air date is null here, not zero.
		/// </summary>
		public Int64? Aired { get; set; }

		/// <summary>
		/// Actors and Directors are string arrays here, while PutVideo carries each as one string;
		/// converting between the two forms happens outside this file.
		/// </summary>
		public string[] Actors { get; set; }

		public string[] Directors { get; set; }

		public AdditionalItemType AdditionalItem { get; set; }

		/// <summary>
		/// Media holds two separate TechnicalInfo instances; MergeTechnicalInformation can fill the
		/// unset fields of one from the other without touching fields that are already set.
		/// </summary>
		public TechnicalInfo TechnicalInfo { get; set; }

		public TechnicalInfo TrueTechnicalInfo { get; set; }

		public string AnimatedBackgroundId { get; set; }

		public Int64 LastTimeAnimatedBackgroundChecked { get; set; }

		public bool IsAnimatedBackgroundEnabled { get; set; }
	}

	/// <summary>
	/// MediaScas
	/// </summary>
	public class MediaScas
	{
		public ItemType Type { get; set; }

		public string Path { get; set; }

		public string Title { get; set; }

		public Guid Id { get; set; }

		public Int64 Size { get; set; }

		public string Hash { get; set; }
	}

	/// <summary>
	/// Notification
	/// </summary>
	public class Notification
	{
		public Int64 Creation { get; set; }

		public string Vid { get; set; }

		public string Params { get; set; }

		public float Duration { get; set; }

		public string Color { get; set; }
	}

	/// <summary>
	/// PictureHash
	/// </summary>
	public class PictureHash
	{
		public Int64 Date { get; set; }

		public string Hash { get; set; }

		public PictureEnum Type { get; set; }

		public ItemType ItemType { get; set; }
	}

	/// <summary>
	/// PutItem
	/// </summary>
	public class PutItem
	{
		public Guid Id { get; set; }

		public string Title { get; set; }

		public string Background { get; set; }

		public Int64 Creation { get; set; }

		public Int64 Modification { get; set; }

		public string Poster { get; set; }

		public SeenState SeenState { get; set; }

		public ItemType Type { get; set; }

		/// <summary>
		/// Position is a string here, unlike the Int32 Position of PutLink and RefreshAction and
		/// the Int16 Position of PutButton.
		/// </summary>
		public string Position { get; set; }

		public PutLink[] ItemLink { get; set; }

		public PutItemCategory[] ItemCategories { get; set; }

		public PutScraper ItemScraper { get; set; }

		public string DefaultSoundtrackId { get; set; }

		public string SoundtrackId { get; set; }

		public string AnimatedBackgroundId { get; set; }
	}

	/// <summary>
	/// PutItemCategory
	/// </summary>
	public class PutItemCategory
	{
		public Guid Id { get; set; }

		public Guid ItemId { get; set; }

		public Guid CategoryId { get; set; }
	}

	/// <summary>
	/// PutScraper
	/// </summary>
	public class PutScraper
	{
		public Guid Id { get; set; }

		public Guid ItemId { get; set; }

		public ScraperName ScraperName { get; set; }

		public string ScraperId { get; set; }
	}

	/// <summary>
	/// RefreshAction
	/// </summary>
	public class RefreshAction
	{
		public Guid TargetMenuId { get; set; }

		public bool IsInThisMenu { get; set; }

		public Int32 PositionInMenu { get; set; }
	}

	/// <summary>
	/// MediaScasError
	/// </summary>
	public class MediaScasError
	{
		public string Path { get; set; }

		public ItemType Type { get; set; }

		public string Hash { get; set; }
	}

	/// <summary>
	/// PutButton
	/// </summary>
	public class PutButton
	{
		public Guid ParentMenuId { get; set; }

		public string Icon { get; set; }

		public string Background { get; set; }

		public string BackgroundRollOver { get; set; }

		public Int16 Position { get; set; }

		public string Condition { get; set; }

		public string Text { get; set; }

		public string Uid { get; set; }

		public string Vid { get; set; }
	}

	/// <summary>
	/// PutCategories
	/// </summary>
	public class PutCategories
	{
		public PutCategory[] Categories { get; set; }
	}

	/// <summary>
	/// PutCategory
	/// </summary>
	public class PutCategory
	{
		public Guid Id { get; set; }

		public string Type { get; set; }

		public PutButton Button { get; set; }
	}

	/// <summary>
	/// PutLink
	/// </summary>
	public class PutLink
	{
		public Guid Id { get; set; }

		public Guid ParentId { get; set; }

		public Guid ChildId { get; set; }

		public Int32 Position { get; set; }

		public LinkType Type { get; set; }
	}

	/// <summary>
	/// PutMenu
	/// </summary>
	public class PutMenu
	{
		public Guid Id { get; set; }

		public string Background { get; set; }

		public string Filters { get; set; }

		public string ThemeMenuLayout { get; set; }

		public string ThemeIconLayout { get; set; }

		public PutButton Button { get; set; }
	}

	/// <summary>
	/// PutPerson
	/// </summary>
	public class PutPerson
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public string Picture { get; set; }
	}

	/// <summary>
	/// PutPicture
	/// </summary>
	public class PutPicture
	{
		public Byte[] Content { get; set; }

		public string Hash { get; set; }

		public PictureType Type { get; set; }
	}

	/// <summary>
	/// PutTrack
	/// </summary>
	public class PutTrack
	{
		public Guid Id { get; set; }

		public Int32 Duration { get; set; }

		public string Path { get; set; }

		public Int16 Year { get; set; }

		public string Hash { get; set; }
	}

	/// <summary>
	/// PutVideo
	/// </summary>
	public class PutVideo
	{
		public Guid Id { get; set; }

		/// <summary>
		/// A nullable DateTime, unlike the Int64 Aired values of Media and Button.
		/// </summary>
		public DateTime? Aired { get; set; }

		public string Actors { get; set; }

		public string Directors { get; set; }

		public string Path { get; set; }

		public string Hash { get; set; }

		public Int32 Rating100 { get; set; }

		public string Synopsis { get; set; }

		public TechnicalInfo TechnicalInfo { get; set; }
	}

	/// <summary>
	/// Button
	/// </summary>
	public class Button
	{
		public Guid Id { get; set; }

		public ButtonType Type { get; set; }

		public string Icon { get; set; }

		public string Background { get; set; }

		public string Text { get; set; }

		public SeenState SeenState { get; set; }

		public bool IsAllowedForChildren { get; set; }

		public int? Rating100 { get; set; }

		public int? Duration { get; set; }

		public AdditionalItemType AdditionalItem { get; set; }

		public string Container { get; set; }

		public long? Aired { get; set; }

		public long? CreationDate { get; set; }

		public string Episode { get; set; }

		public string YoutubeVideoId { get; set; }

		public bool IsDisabled { get; set; }

		public string VideoDefinition { get; set; }

		public CategoryType CategoryType { get; set; }

		/// <summary>
		/// Filled once per type from typeof(Button), so it lists the public properties Button
		/// declares and inherits, whatever their place in the class body. It does not include
		/// members added only by a subclass.
		/// </summary>
		static readonly System.Reflection.PropertyInfo[] Properties = typeof(Button).GetProperties();

		/// <summary>
		/// Copies every entry of Properties from other onto this instance, one by one. Values are
		/// assigned by reference, so this instance and other then share the same TechnicalInfo-free
		/// reference values such as strings. A null other makes GetValue throw before anything is
		/// copied.
		/// </summary>
		public void FillFrom(Button other)
		{
			foreach (var prop in Properties)
			{
				var val = prop.GetValue(other, null);
				// Every property Button declares has a public setter, so SetValue succeeds for
				// each entry; a property added later without a setter would make this call throw.
				prop.SetValue(this, val, null);
			}
		}

		/// <summary>
		/// Although declared after FillFrom, this property and the ones below it are in the
		/// Properties array and are copied by FillFrom like the rest.
		/// </summary>
		public string DefaultSoundtrackId { get; set; }

		public string PersonalSoundtrackId { get; set; }

		public long? LastTimeDefaultSoundtrackChecked { get; set; }

		public string AnimatedBackgroundId { get; set; }

		public long? LastTimeAnimatedBackgroundChecked { get; set; }

		public bool IsAnimatedBackgroundEnabled { get; set; }
	}

	/// <summary>
	/// ScanAnalyseResult
	/// </summary>
	public class ScanAnalyseResult
	{
		/// <summary>
		/// A public field rather than a property, null until assigned; serializers that only read
		/// properties will skip it.
		/// </summary>
		public Guid[] ItemEdited;

		public bool HasBeenRelocated;

		/// <summary>
		/// Starts as true, so a result that is never touched reports that the episode exists; a
		/// caller must set it to false explicitly.
		/// </summary>
		public bool EpisodeExists = true;
	}

	/// <summary>
	/// TokenHistoryInfo
	/// </summary>
	public class TokenHistoryInfo
	{
		public string Date { get; set; }

		public string Action { get; set; }

		public Guid InvoiceId { get; set; }

		public string EmailAddress { get; set; }
	}

	/// <summary>
	/// SearchObject
	/// </summary>
	public class SearchObject
	{
		public string key { get; set; }

		public SearchItem[] values { get; set; }
	}

	/// <summary>
	/// StartCollectionFromCloudRequest
	/// </summary>
	public class StartCollectionFromCloudRequest
	{
		public Guid Authkey { get; set; }

		public Guid Apikey { get; set; }

		public Results.CollectionInfo Collection { get; set; }
	}

	/// <summary>
	/// TaskItemInfo
	/// Media indexation progression descriptor
	/// </summary>
	public class TaskItemInfo
	{
		/// <summary>
		/// Task identifier
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Task progression max value
		/// </summary>
		public Int32 ValueMax { get; set; }

		/// <summary>
		/// Progression current value
		/// </summary>
		public Int32 ValueActuel { get; set; }

		public string Info { get; set; }

		public bool Canceled { get; set; }
	}

	/// <summary>
	/// SearchItem
	/// </summary>
	public class SearchItem
	{
		public Guid Id { get; set; }

		public string Title { get; set; }

		public ButtonType ButtonType { get; set; }

		public string BackgroundHash { get; set; }

		/// <summary>
		/// A plain int, so an item without a season reads as 0 rather than null.
		/// </summary>
		public int SaisonNumber { get; set; }

		public bool IsAllowedForChildren { get; set; }

		public string DefaultSoundtrackId { get; set; }

		public string PersonalSoundtrackId { get; set; }

		public long? LastTimeDefaultSoundtrackChecked { get; set; }

		public bool IsAnimatedBackgroundEnabled { get; set; }

		public string AnimatedBackgroundId { get; set; }

		public long? LastTimeAnimatedBackgroundChecked { get; set; }
	}


	/// <summary>
	/// SearchEntity
	/// </summary>
	public class SearchEntity
	{
		public string Title { get; set; }

		public string Id { get; set; }

		public string Year { get; set; }

		public string Poster { get; set; }

		public string SeasonAndEpisode { get; set; }
	}

	/// <summary>
	/// ShareResult
	/// </summary>
	public class ShareResult
	{
		public string Email { get; set; }

		public ShareState ShareState { get; set; }

		public ErrorCode ErrorCode { get; set; }
	}

	/// <summary>
	/// TechnicalInfo
	/// </summary>
	public class TechnicalInfo
	{
		public string Container { get; set; }

		public string VideoAspectRatio { get; set; }

		public string VideoDefinition { get; set; }

		public string Width { get; set; }

		public string Height { get; set; }

		public string ScanType { get; set; }

		public string VideoCodec { get; set; }

		public string VideoFramerate { get; set; }

		public string AudioChannels { get; set; }

		public string AudioCodec { get; set; }

		public string AudioLanguages { get; set; }

		public string Subtitles { get; set; }

		public int Runtime { get; set; }

		public string AudioFormatProfile { get; set; }

		/// <summary>
		/// Nullable, and MergeTechnicalInformation treats both null and 0 as unset for this field.
		/// </summary>
		public int? VideoColorDepth { get; set; }

		public TechnicalInfoTypeEnum TechnicalInfoType { get; set; }

		/// <summary>
		/// HDR mode
		/// </summary>
		public string HDR { get; set; }

		/// <summary>
		/// Lists eleven fields under short labels in a fixed order. Width, Height, ScanType,
		/// VideoCodec, TechnicalInfoType and HDR are not part of the text. A null string or a null
		/// VideoColorDepth formats as nothing after its label, so an empty instance yields "Cont=
		/// V_AR= ..." ending in "Run=0".
		/// </summary>
		public override string ToString()
		{
			String exitString;
			// The placeholders run from {0} to {10}, one for each of the eleven arguments below;
			// adding a field means adding both a placeholder and an argument in the same position.
			exitString = String.Format("Cont={0} V_AR={1} V_Def={2} V_Fram={3} V_Color={4} A_Chan={5} A_Codec={6} A_Lang={7} A_For={8} Sub={9} Run={10}"
				, Container,
				VideoAspectRatio,
				VideoDefinition,
				VideoFramerate,
				VideoColorDepth,
				AudioChannels,
				AudioCodec,
				AudioLanguages,
				AudioFormatProfile,
				Subtitles,
				Runtime);
			return exitString;
		}

		/// <summary>
		/// Merge into this
		/// </summary>
		/// <param name="technicalInfo"></param>
		public void MergeTechnicalInformation(TechnicalInfo technicalInfo)
		{
			// Fills only the fields that are still unset on this instance and never overwrites a
			// set value. A null source leaves this instance unchanged. Width, Height, ScanType and
			// TechnicalInfoType are never merged.
			if (technicalInfo == null)
			{
				return;
			}

			// A string counts as unset only when null; an empty string is kept as a real value and
			// blocks the copy.
			if (this.AudioChannels == null)
			{
				this.AudioChannels = technicalInfo.AudioChannels;
			}

			if (this.AudioCodec == null)
			{
				this.AudioCodec = technicalInfo.AudioCodec;
			}

			if (this.AudioFormatProfile == null)
			{
				this.AudioFormatProfile = technicalInfo.AudioFormatProfile;
			}

			if (this.AudioLanguages == null)
			{
				this.AudioLanguages = technicalInfo.AudioLanguages;
			}

			if (Container == null)
			{
				this.Container = technicalInfo.Container;
			}

			// Runtime is an int, so 0 stands for unset. For example, with this.Runtime 0 and a
			// source Runtime of 120, the result is 120; with this.Runtime 95 it stays 95.
			if (this.Runtime == 0)
			{
				this.Runtime = technicalInfo.Runtime;
			}

			if (this.Subtitles == null)
			{
				this.Subtitles = technicalInfo.Subtitles;
			}

			if (this.VideoAspectRatio == null)
			{
				this.VideoAspectRatio = technicalInfo.VideoAspectRatio;
			}

			if (this.VideoCodec == null)
			{
				this.VideoCodec = technicalInfo.VideoCodec;
			}

			// Both null and 0 count as unset here. If this value is 0 and the source value is
			// null, the field becomes null.
			if (this.VideoColorDepth == null || this.VideoColorDepth == 0)
			{
				this.VideoColorDepth = technicalInfo.VideoColorDepth;
			}

			if (this.VideoDefinition == null)
			{
				this.VideoDefinition = technicalInfo.VideoDefinition;
			}

			if (this.VideoFramerate == null)
			{
				this.VideoFramerate = technicalInfo.VideoFramerate;
			}

			if (this.HDR == null)
			{
				// HDR is filled like the other strings. With this.HDR null and a source HDR set,
				// the source value is copied; a set value here is kept.
				this.HDR = technicalInfo.HDR;
			}
		}
	}

	/// <summary>
	/// Settings
	/// </summary>
	public class Settings
	{
		public string Language { get; set; }

		public string InterfaceLanguage { get; set; }

		public string Theme { get; set; }

		public Int32 Recents { get; set; }

		public Folder[] Folders { get; set; }

		public bool WatchFoldersChanges { get; set; }

		public bool ScanAtLauch { get; set; }

		public bool HasAReflection { get; set; }

		public bool HeaderOnMovie { get; set; }

		public bool AutoScan { get; set; }

		public Int32 AutoScanTimeSpan { get; set; }

		public string MovieInfoScraper { get; set; }

		public string MoviePictureScraper { get; set; }

		public string TvShowInfoScraper { get; set; }

		public string TvShowPictureScraper { get; set; }

		public string ExcludedWords { get; set; }

		public bool IsExcludeAtFirstFind { get; set; }

		public string Email { get; set; }

		public bool AddToSagaOnScrap { get; set; }

		public string[] PurchaseList { get; set; }

		public string ParentalControlCode { get; set; }

		public bool AutoTagAllowedForChildrenInGroups { get; set; }

		public bool SeenStateAuto { get; set; }

		public bool IsVariableStream { get; set; }

		public bool IsNewAllModuleActivated { get; set; }

		public string MarkPreviousEpisodes { get; set; }

		public string StreamQuality { get; set; }

		public string ArticlesFilters { get; set; }

		public string MainMenuVariation { get; set; }

		public bool NextEpisode { get; set; }

		public bool SoundOnSynopsis { get; set; }

		public bool SoundOnPoster { get; set; }

		public string SoundVolume { get; set; }

		public bool SountrackIconVisible { get; set; }

		public string BluRayMenuLaunchBehaviour { get; set; }

		public bool SoundtrackTos { get; set; }

		public bool RenameFileOnNasWhenScan { get; set; }

		public string SubtitlePrimaryLanguage { get; set; }

		public string SubtitleSecondaryLanguage { get; set; }

		public int TimeBetweenEpisodes { get; set; }

		public bool IsRenameAsked { get; set; }

		public bool IsAnimatedBackgroundEnabledByDefault { get; set; }
	}

	/// <summary>
	/// Thickness
	/// </summary>
	public class Thickness
	{
		/// <summary>
		/// Leaves all four sides at their float default of 0.
		/// </summary>
		public Thickness()
		{
		}

		/// <param name="left"></param>
		/// <param name="top"></param>
		/// <param name="right"></param>
		/// <param name="bottom"></param>
		public Thickness(float left, float top, float right, float bottom)
		{
			// Arguments are taken in the order left, top, right, bottom, so new Thickness(1, 2, 3,
			// 4) sets Left 1, Top 2, Right 3 and Bottom 4.
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Left { get; set; }

		public float Top { get; set; }

		public float Right { get; set; }

		public float Bottom { get; set; }
	}

	/// <summary>
	/// Tokens
	/// </summary>
	public class Tokens
	{
		public string Token { get; set; }

		public string TokenType { get; set; }
	}

	/// <summary>
	/// TranslateElement
	/// </summary>
	public class TranslateElement
	{
		public string Id { get; set; }

		/// <summary>
		/// Maps string keys to string values for the element named by Id; null until assigned.
		/// </summary>
		public Dictionary<string, string> Values { get; set; }
	}

	/// <summary>
	/// TranslateInfo
	/// </summary>
	public class TranslateInfo
	{
		public string TranslateName { get; set; }

		public string TranslateValue { get; set; }

		public bool ToTranslate { get; set; }

		public DateTime TimeStamp { get; set; }
	}

	/// <summary>
	/// TranslateVoteInfo
	/// </summary>
	public class TranslateVoteInfo
	{
		public string Alias { get; set; }

		public string Traduction { get; set; }

		public string TradId { get; set; }

		public string Email { get; set; }

		public string Authkeys { get; set; }

		public int Vote { get; set; }

		public bool IsDisabled { get; set; }
	}

	public class YoutubeVideoStatus
	{
		public string VideoId { get; set; }

		public YoutubeVideoReadability Readability { get; set; }

		public YoutubeBonusType Category { get; set; }

		public string Language { get; set; }

		public string VideoTitle { get; set; }

		public string ThumbnailUrl { get; set; }
	}

	/// <summary>
	/// RenvetecInfo
	/// </summary>
	public class RenvetecInfo
	{
		public Guid StorageId { get; set; }
	}
}

namespace Renvetec.Api.Common.Youtube{
	/// <summary>
	/// YoutubeTrailerResult
	/// </summary>
	public class YoutubeTrailerResult
	{
		public string Id { get; set; }

		public string Iso6391 { get; set; }

		public string Key { get; set; }

		public string Name { get; set; }

		public string Site { get; set; }

		public int Size { get; set; }

		public string Type { get; set; }
	}
}

namespace Renvetec.Api.Common.UdpMessage{
	/// <summary>
	/// ServerInfo
	/// Informations about client-server API.
	/// </summary>
	public class ServerInfo
	{
		/// <summary>
		/// API version
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Kept beside Version as a separate string; nothing in this file compares the two.
		/// </summary>
		public string UnityVersionRequired { get; set; }

		/// <summary>
		/// Server name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Port exposing the API
		/// </summary>
		public int Port { get; set; }

		public ServerRuntimeType ServerRuntimeType { get; set; }
	}
}

namespace Renvetec.Api.Common.Filters{
	/// <summary>
	/// Director
	/// </summary>
	public class Director
	{
		public string DirectorName { get; set; }
	}

	/// <summary>
	/// Actor
	/// </summary>
	public class Actor
	{
		public string ActorName { get; set; }
	}

	/// <summary>
	/// Category
	/// Filter for CategoryType values
	/// </summary>
	public class Category
	{
		/// <summary>
		/// This class shares its name with Renvetec.Api.Common.Category; inside this namespace the
		/// short name Category means this filter. The list reference is readonly, but its contents
		/// can be changed, and it starts empty.
		/// </summary>
		public readonly List<CategoryType> CategoryTypes = new List<CategoryType>();
	}

	/// <summary>
	/// ChildInCategory
	/// </summary>
	public class ChildInCategory
	{
		public Guid CategoryId { get; set; }
	}

	/// <summary>
	/// DirectorFilter
	/// </summary>
	public class DirectorFilter
	{
		public string DirectorName { get; set; }
	}

	/// <summary>
	/// IsAlbumInCategoryFilter
	/// </summary>
	public class IsAlbumInCategoryFilter
	{
		public IsAlbumInCategoryFilter(Guid id)
		{
			CategoryId = id;
		}

		public Guid CategoryId { get; set; }
	}

	/// <summary>
	/// IsChildOfFilter
	/// </summary>
	public class IsChildOfFilter
	{
		public Guid MyChildId { get; set; }

		/// <summary>
		/// The string passed to the constructor is kept only in this private field and is separate
		/// from the MyChildId property.
		/// </summary>
		readonly string _id;

		public IsChildOfFilter(string id)
		{
			_id = id;
		}
	}

	/// <summary>
	/// IsInCategoryFilter
	/// </summary>
	public class IsInCategoryFilter
	{
		public IsInCategoryFilter(Guid id)
		{
			CategoryId = id;
		}

		public Guid CategoryId { get; set; }
	}

	/// <summary>
	/// IsInGroupFilter
	/// </summary>
	public class IsInGroupFilter
	{
		public IsInGroupFilter(bool isInGroup)
		{
			IsInGroup = isInGroup;
		}

		public bool IsInGroup { get; set; }
	}

	/// <summary>
	/// IsRecentFilter
	/// </summary>
	public class IsRecentFilter
	{
		private int? _nbDays;
	}

	/// <summary>
	/// IsVideoInCategoryFilter
	/// </summary>
	public class IsVideoInCategoryFilter
	{
		public IsVideoInCategoryFilter(Guid id)
		{
			CategoryId = id;
		}

		public Guid CategoryId { get; set; }
	}

	/// <summary>
	/// ItemTypeFilter
	/// </summary>
	public class ItemTypeFilter
	{
		/// <summary>
		/// The list reference is readonly and starts empty; the constructor adds to it.
		/// </summary>
		public readonly List<ItemType> ItemTypes = new List<ItemType>();

		public ItemTypeFilter(params ItemType[] mediaTypes)
		{
			// A null argument, or a call with no arguments, which gives an empty array, leaves the
			// list empty. Otherwise every value is added in the order given, duplicates included.
			if (mediaTypes != null && mediaTypes.Length > 0)
			{
				ItemTypes.AddRange(mediaTypes);
			}
		}
	}

	/// <summary>
	/// LimitFilter
	/// </summary>
	public abstract class LimitFilter<T>
	{
		public int Limit { get; set; }
	}

	/// <summary>
	/// LimitFilterItem
	/// </summary>
	public class LimitFilterItem
	{
		public int Limit { get; set; }
	}

	/// <summary>
	/// OrderByFilter
	/// </summary>
	public abstract class OrderByFilter<T>
	{
		/// <summary>
		/// Implementations take a query and return it with their ordering applied, so filters can
		/// be chained on the same IQueryable.
		/// </summary>
		public abstract System.Linq.IQueryable<T> GetOrderedQueryable(System.Linq.IQueryable<T> query);
	}

	/// <summary>
	/// OrderByFilterGroupe
	/// </summary>
	public abstract class OrderByFilterGroupe
	{
	}

	/// <summary>
	/// OrderByGroupeModification
	/// </summary>
	public class OrderByGroupeModification : OrderByFilterGroupe
	{
		/// <summary>
		/// Set once in the constructor and fixed for the life of the instance.
		/// </summary>
		private readonly Orientation _orientation;

		public OrderByGroupeModification(Orientation orientation)
		{
			_orientation = orientation;
		}
	}

	/// <summary>
	/// RatingFilter
	/// </summary>
	public class RatingFilter
	{
		public Comparison Comparison { get; set; }

		public int Value { get; set; }
	}

	/// <summary>
	/// SearchFilter
	/// </summary>
	public class SearchFilter
	{
		/// <summary>
		/// The search text is kept only in this private field, set once in the constructor.
		/// </summary>
		private readonly string _search;

		public SearchFilter(string search)
		{
			_search = search;
		}
	}

	/// <summary>
	/// SeenStateFilter
	/// </summary>
	public class SeenStateFilter
	{
		public readonly List<SeenState> SeenStates = new List<SeenState>();

		public SeenStateFilter(params SeenState[] viewStates)
		{
			// Unlike ItemTypeFilter there is no null check here. A call with no arguments gives an
			// empty list, but passing null as the array makes List.AddRange throw
			// ArgumentNullException.
			SeenStates.AddRange(viewStates);
		}
	}

}

namespace Renvetec.Api.Common.Licence{
	/// <summary>
	/// DeviceLicenceFile
	/// </summary>
	[DataContract]
	public class DeviceLicenceFile
	{
		/// <summary>
		/// With the DataContract attribute, serializers that honour data contracts, such as
		/// DataContractSerializer and Json.NET, write and read only the members marked DataMember.
		/// </summary>
		public DeviceLicenceFile()
		{
		}

		[DataMember]
		public string Email { get; set; }

		[DataMember]
		public Guid UserId { get; set; }

		[DataMember]
		public string Token { get; set; }

		[DataMember]
		public string DeviceKey { get; set; }

		[DataMember]
		public bool IsValid { get; set; }

		/// <summary>
		/// Version and DateTime carry no DataMember attribute, so the data-contract serializers
		/// above leave them out. After a round trip through such a serializer they keep their
		/// defaults: null and DateTime.MinValue.
		/// </summary>
		public string Version { get; set; }

		public DateTime DateTime { get; set; }
	}
}

namespace Renvetec.Api.Common.Containers{
	/// <summary>
	/// MenuToPreloadPicturesFrom
	/// </summary>
	public class MenuToPreloadPicturesFrom
	{
		public MenuName MenuName { get; set; }

		public int PictureToPreloadCount { get; set; }
	}

	/// <summary>
	/// PicturesToPreloadInMenu
	/// </summary>
	public class PicturesToPreloadInMenu
	{
		public MenuCode MenuCode { get; set; }

		public string[] PictureHashToLoad { get; set; }
	}
}

namespace Renvetec.Api.Common.Helpers{
	/// <summary>
	/// CloudServerAttributionHelper
	/// </summary>
	public class CloudServerAttributionHelper
	{
		/// <summary>
		/// Composite format string with three placeholders: the major version, the minor version,
		/// and a server index.
		/// </summary>
		private string _cloudFormat = "media-server-{0}-{1}-{2}.cloud.example";

		/// <summary>
		/// Composite format string with two placeholders: the major and minor version only.
		/// </summary>
		private string _oldCloudFormat = "media-server-{0}-{1}.cloud.example";

		/// <summary>
		/// The loop in GetCloudServersUrlList stops below this value, so indices 1 to 9 are used.
		/// </summary>
		private int _maxServerNumber = 10;

		public CloudServerAttributionHelper()
		{
		}

		/// <summary>
		/// Replaces both format strings while keeping the same server count; each format must hold
		/// the placeholders that GetCloudServersUrlList fills, or String.Format throws
		/// FormatException.
		/// </summary>
		public CloudServerAttributionHelper(string cloudFormat, string oldCloudFormat)
		{
			_cloudFormat = cloudFormat;
			_oldCloudFormat = oldCloudFormat;
		}

		public List<string> GetCloudServersUrlList(Version serverVersion)
		{
			// The old-format host comes first, followed by the new-format hosts in index order.
			// With the default count the list holds 10 entries. For version 2.3 the first entry
			// uses 2 and 3, and the next nine use 2, 3 and then 1 through 9. A null serverVersion
			// throws when Major is read.
			var servers = new List<String>();
			// OldCloudFormat
			servers.Add(String.Format(_oldCloudFormat, serverVersion.Major, serverVersion.Minor));
			// NewCloudFormat
			for (int i = 1; i < _maxServerNumber; i++)
			{
				// Only Major and Minor are used, so versions that differ only in build or revision
				// give the same list.
				servers.Add(String.Format(_cloudFormat, serverVersion.Major, serverVersion.Minor, i));
			}
			return servers;
		}
	}
}

namespace Renvetec.Api.Common.Results{
	/// <summary>
	/// GetAnimatedBackgroundIdResult
	/// </summary>
	public class GetAnimatedBackgroundIdResult : IResult
	{
		/// <summary>
		/// Each result type here implements IResult and pairs an ErrorCode with its payload; the
		/// payload is left at its default when nothing fills it.
		/// </summary>
		public ErrorCode ErrorCode { get; set; }

		public string AnimatedBackgroundId { get; set; }
	}

	/// <summary>
	/// GetAnimatedBackgroundLastModificationTicksResult
	/// </summary>
	public class GetAnimatedBackgroundLastModificationTicksResult : IResult
	{
		public ErrorCode ErrorCode { get; set; }

		/// <summary>
		/// A long tick count. Reading it as a point in time depends on the producer, because this
		/// class does not convert it.
		/// </summary>
		public long AnimatedBackgroundLastModificationTicks { get; set; }
	}
}
