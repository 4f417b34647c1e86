using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
	public class EcsWorldManager : SingletonDisposable<EcsWorldManager>, IDisposable, ICreatable
	{
		/// <summary>
		/// Explicit interface implementation: callable only through an ICreatable reference, not on
		/// an EcsWorldManager variable.
		/// </summary>
		void ICreatable.Create()
		{
		}

		public void Dispose()
		{
		}

		public EcsWorld CreateWorld()
		{
			return null;
		}

		public void DestroyWorld(EcsWorld world)
		{
		}

		public List<EcsWorld> worldList;

		public EcsWorld defaultWorld;
	}
}
