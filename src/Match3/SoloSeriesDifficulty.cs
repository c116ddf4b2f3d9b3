/*
 * Holds a minimum, maximum and bingo range as three plain integers that the constructor sets
 * together.
 */
namespace Match3
{
    public struct SoloSeriesDifficulty
    {
        public int minRange;
        public int maxRange;
        public int bingoRange;

        public SoloSeriesDifficulty(int min, int max, int bingo) {
            this.minRange = min;
            this.maxRange = max;
            this.bingoRange = bingo;
        }
    }
}
