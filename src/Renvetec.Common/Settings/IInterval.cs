/*
 * Defines a settable time span for an interval choice.
 */
using System;

namespace Renvetec.Common.Settings
{
	public interface IInterval
	{
		TimeSpan TimeSpan { get; set; }
	}
}
