namespace WELREREN
{
    /// <summary>
    /// A UI element that takes its colours, fonts or shadows from the current theme. The theme
    /// engine calls OnThemedSetup when the element registers and whenever the theme is applied.
    /// </summary>
    public interface IPSUIThemedElement
    {
        void OnThemedSetup();
    }
}
