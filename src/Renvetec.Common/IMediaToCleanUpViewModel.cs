/*
 * Defines a read-only id and path pair for display.
 */
namespace Renvetec.Common
{
	public interface IMediaToCleanUpViewModel
	{
		string Id { get; }

		string Path { get; }
	}
}
