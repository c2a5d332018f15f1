/*
 * A class-only attribute whose Category, Version and PrintSamples InitializeMeasurements copies at
 * test start.
 */
using System;

namespace UnityEngine.PerformanceTesting
{
	[AttributeUsage(AttributeTargets.Class)]
	public class PerformanceTestAttribute : Attribute
	{
		public string Category { get; set; }
		public string Version { get; set; }
		public bool PrintSamples { get; set; }

		public PerformanceTestAttribute()
		{
			PrintSamples = false;
		}
	}
}
