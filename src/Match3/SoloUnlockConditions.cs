/*
 * Holds move, hour and day unlock thresholds; the constructor takes moves, hours, days, which
 * differs from the field declaration order.
 */
namespace Match3
{
    public struct SoloUnlockConditions
    {
        public int unlockDays;
        public int unlockHours;
        public int unlockMoves;

        public SoloUnlockConditions(int moves, int hours, int days) {
            this.unlockMoves = moves;
            this.unlockHours = hours;
            this.unlockDays = days;
        }
    }
}
