/*
 * Counts cache hits and misses and reports their ratio as a three-decimal string.
 */
namespace Valraria.Model
{
    public class CacheStatistics
    {
        private ulong hit;
        private ulong miss;

        public ulong Hit { get { return hit; } }

        public ulong Miss { get { return miss; } }

        public string Effectivnes
        {
            get
            {
                // Computes (Hit − Miss) / Hit; for example, 8 hits and 2 misses give 0.750, no
                // hits give "0", and more misses than hits give a negative value.
                return this.Hit == 0 ? "0" : (((float)this.Hit - (float)this.Miss) / (float)this.Hit).ToString("F3");
            }
        }

        public void AddHit()
        {
            hit++;
        }

        public void AddMiss()
        {
            miss++;
        }

        public void DebugWrite(string name)
        {
            
            return;
        }
    }
}
