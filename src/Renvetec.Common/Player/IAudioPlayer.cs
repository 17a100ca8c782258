/*
 * Defines playback of one or more audio tracks by path.
 */
namespace Renvetec.Common.Player
{
	public interface IAudioPlayer
	{
		void Play(params string[] tracksPath);
	}
}
