/*
 * Defines video playback and volume controls, plus opening a plain file, a Blu-ray or a DVD.
 */
namespace Renvetec.Common.Player
{
	public interface IVideoPlayer
	{
		void VolumeUp();
		void VolumeDown();
		void Mute();
		void Play();
		void Stop();
		void Pause();
		void Next();
		void Previous();

		void Open(string filename);
		void OpenBluRay(string filename);
		void OpenDvd(string filename);
	}
}
