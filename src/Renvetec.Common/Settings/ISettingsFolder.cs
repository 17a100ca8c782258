/*
 * Describes a configured folder: path, mapping, SMB credentials, NFS flag and folder type.
 */
using Renvetec.Api.Common;

namespace Renvetec.Common.Settings
{
	public interface ISettingsFolder
	{
		string Path { get; set; }
		string MappedTo { get; set; }
		string SmbUserName { get; set; }
		string SmbUserPassword { get; set; }
		bool IsNfs { get; set; }
		FolderType Type { get; set; }
	}
}
