using Nap.NapECS;

namespace Nap.NapECS.Tests
{
    public class Position : EcsComponent
    {
        public float x;

        public override void Reset()
        {
            base.Reset();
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
