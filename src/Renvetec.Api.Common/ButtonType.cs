namespace Renvetec.Api.Common
{
	public enum ButtonType
	{
		/// <summary>
		/// Values follow position starting from Menu = 0, so inserting a member renumbers those
		/// after it.
		/// </summary>
		Menu,
		Movie,
		TVShow,
		TVShowSeason,
		TVShowEpisode,
		CustomGroup,
		Playlist,
		Person,
		Category,
		SearchResultCategory,
		SearchResultPerson,
		YoutubeVideo,
		SearchBonusCategory,
		Custom,
		MireFolder,
		MireImageElement,
		MireVideoElement,
		FirstLetterMenu,
		TrinnovFolder,
		TrinnovVideoElement,
		// an item left unidentified (RescrapToEmpty), shown as it is
		Unknown
	}
}
