/*
 * Version channels: Release (0), Beta (1) and Alpha (2).
 */
namespace Renvetec.Api.Common
{
	public enum VersionChannel
	{
		Release,
		Beta,
		Alpha
	}
}
