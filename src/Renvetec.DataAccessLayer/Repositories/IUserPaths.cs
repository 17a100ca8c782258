/*
 * Read-only user id, collection name and paths, and a reference-database flag.
 */
using System;

namespace Renvetec.DataAccessLayer.Repositories
{
	public interface IUserPaths
	{
		string DatabasePath { get; }
		Guid UserId { get; }
		string Collection { get; }
		bool UseReferenceDatabaseFromBlob { get; }
		string CollectionPath { get; }
	}
}
