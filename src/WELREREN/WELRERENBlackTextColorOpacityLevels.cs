/*
 * The values take the defaults 0, 1 and 2 in order, with OpacityMax first.
 */
namespace WELREREN
{
    public enum WELRERENBlackTextColorOpacityLevels
    {
        OpacityMax,
        OpacityMed,
        OpacityMin
    }
}
