/*
 * Marker attribute, applicable only to methods, carrying no data.
 */
using System;

namespace Telsatix.GameLibrary
{
	[AttributeUsage(AttributeTargets.Method)]
	public class UnitTestAttribute : Attribute
	{
		public UnitTestAttribute()
		{
		}
	}
}
