/*
 * Singleton that creates and tracks worlds: Create builds the list and a default world, Dispose
 * destroys every world, and DestroyWorld clears defaultWorld when that world is the one destroyed.
 */
using System;
using System.Collections.Generic;

namespace Nap.NapECS
{
	public class EcsWorldManager : SingletonDisposable<EcsWorldManager>, IDisposable, ICreatable
	{
		void ICreatable.Create()
		{
			worldList = new List<EcsWorld>();
			defaultWorld = CreateWorld();
		}

		public void Dispose()
		{
			foreach (EcsWorld world in worldList)
			{
				world.OnDestroy();
			}
			worldList.Clear();
		}

		public EcsWorld CreateWorld()
		{
			EcsWorld world = new EcsWorld();
			worldList.Add(world);
			return world;
		}

		public void DestroyWorld(EcsWorld world)
		{
			world.OnDestroy();
			worldList.Remove(world);
			if (defaultWorld == world)
			{
				defaultWorld = null;
			}
		}

		public List<EcsWorld> worldList;

		public EcsWorld defaultWorld;
	}
}
