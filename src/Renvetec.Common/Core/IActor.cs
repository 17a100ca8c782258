/*
 * Defines an actor's name, role and thumbnail as settable text.
 */
namespace Renvetec.Common.Core
{
	public interface IActor
	{
		string Name { get; set; }
		string Role { get; set; }
		string Thumb { get; set; }

	}
}
