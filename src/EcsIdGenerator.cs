/*
 * Hands out increasing uint ids starting after a given value.
 */
namespace Nap.NapECS
{
    public class EcsIdGenerator
    {
        public const uint EntityStartID = 0;     // 0  ~ 2^30-1
        public const uint ComponentStartID = 1 << 30;

        private uint _current;

        public EcsIdGenerator(uint startId)
        {
            _current = startId;
        }

        public uint GetId()
        {
            // Pre-increment makes the first id start plus one, so a generator started at
            // EntityStartID gives 1 first and one started at ComponentStartID gives 2^30+1.
            return ++_current;
        }
    }
}
