/*
 * Exception that carries the weather status URI passed when it is created.
 */
using System;

namespace FTM.UI.PlanModule
{
	public class WeatherException : Exception
	{
		public WeatherException(Uri weatherStatusUri)
		{
			SatusUri = weatherStatusUri;
		}

		/// <summary>
		/// Read-only; set once by the constructor, which stores the given URI without checking for
		/// null.
		/// </summary>
		public Uri SatusUri { get; }
	}
}
