/*
 * Defines task data that exposes the library it belongs to.
 */
namespace Renvetec.Common.Cloud
{
	public interface ICloudTaskData
	{
		string Lib { get; }
	}
}
