/*
 * Exposes a settable database path and password, plus two connection-string getters.
 */
namespace Renvetec.DataAccessLayer
{
	public interface IConnexionManager
	{
		string GetConnexionString();
		string GetEntitiesConnexionString();
		string DatabasePath { get; set; }
		string Password { get; set; }
	}
}
