/// <summary>
/// Bottom navigation bar of the home screen before the revamp; it works as BottomNavHud.
/// </summary>
public class BottomNavBar : BottomNavHud
{
}
