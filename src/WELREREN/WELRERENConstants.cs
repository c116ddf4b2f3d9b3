namespace WELREREN
{
    public static class WELRERENConstants
    {
        /// <summary>
        /// Variants of the popup UI experiment (Experiments.PopupUi). V1 is the original popup
        /// layout that the standardized popups leave unchanged.
        /// </summary>
        public static class PopupUi
        {
            public const int V1 = 0;
        }
    }
}
