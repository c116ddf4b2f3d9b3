/// <summary>
/// Tracking categories (the k field of Track.TrackCounter).
/// </summary>
public static class TrackSubcategory
{
    public const string Dialog = "dialog";
}
