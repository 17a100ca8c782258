/*
 * Defines a person with a settable name and a read-only id.
 */
using System;

namespace Renvetec.Common.Core
{
	public interface IPerson
	{
		string Name { get; set; }
		Guid Id { get; }
		
	}
}
