/*
 * Defines access to the cloud base URL.
 */
namespace Renvetec.Common
{
	public interface IRenvetecClient
	{
		string GetCloudUrl();
	}
}
