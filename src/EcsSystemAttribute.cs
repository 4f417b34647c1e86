/*
 * Attribute read by EcsWorld.CreateSystems: Enable opts a system in, and RunAfter orders it.
 */
using System;

namespace Nap.NapECS
{
	public class EcsSystemAttribute : Attribute
	{
		public bool Enable;

		public Type RunAfter;
	}
}
