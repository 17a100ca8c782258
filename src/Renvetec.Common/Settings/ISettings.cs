/*
 * Describes application settings: several storage paths, the audio player choice, a recents count,
 * and a scan interval with an on/off flag.
 */
namespace Renvetec.Common.Settings
{
	public interface ISettings
	{
		string SelectedDataPath { get; set; }

		int Recents { get; set; }

		string SelectedAudioPlayer { get; set; }

		string PicturesPath { get; set; }

		string CachePath { get; set; }

		string StreamPath { get; set; }

		IInterval SelectedInterval { get; set; }

		bool ScanIntervalIsEnabled { get; set; }
	}
}
