/// <summary>
/// Sub-menus of the QA dashboard.
/// </summary>
public enum QAMenuItemsType
{
    BestMatch
}
