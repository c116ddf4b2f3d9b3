using System;

namespace WellaLor
{
    [Serializable]
    public class PopupScreenData : BaseScreenData
    {
        // When set, the popup opens inside the top-most screen instead of on the popup canvas.
        public bool openInsideParentTransform;
    }
}
