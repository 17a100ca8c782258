/*
 * Defines a queue of named actions that can be added at the front or back, or cleared.
 */
using System;

namespace Renvetec.Common.Cloud
{
	public enum EnqueueWhere
	{
		First,
		Last
	}

	public interface IActionManager
	{
		void ClearQueue();

		void Enqueue(string task, Action action, EnqueueWhere where);
	}
}
