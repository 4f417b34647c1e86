/*
 * Components for the tests: Position and Velocity carry one coordinate each, Frozen only marks an
 * entity for exclusion, and Loader stays async until Finish makes it ready. LoadingFilter sets up
 * in its constructor what the fluent calls set up elsewhere.
 */
using Nap.NapECS;

namespace Nap.NapECS.Tests
{
    public class Position : EcsComponent
    {
        public float x;

        public override void Reset()
        {
            base.Reset();
            // Recycled Positions are expected back at x 0.
            x = 0;
        }
    }

    public class Velocity : EcsComponent
    {
        public float x;
    }

    public class Frozen : EcsComponent
    {
    }
}

namespace Nap.NapECS.Tests
{
    /// <summary>
    /// Async until Finish, which sets it ready and invokes its three ready delegates.
    /// </summary>
    public class Loader : EcsComponent
    {
        protected override void OnPostInit()
        {
            SetIsAsync(true);
        }

        public void Finish()
        {
            SetIsReady(true);
            OnPreReady?.Invoke(this);
            OnReady?.Invoke(this);
            OnPostReady?.Invoke(this);
        }
    }

    public class LoadingFilter : EcsFilter
    {
        public LoadingFilter()
        {
            AddIncludeType(typeof(Position));
            AddWaitType(typeof(Loader));
        }
    }
}
