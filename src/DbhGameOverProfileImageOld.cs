/// <summary>
/// A profile image whose border setup runs the base routine only once per instance. Later
/// SetupBorder calls return without doing anything.
/// </summary>
public class DbhGameOverProfileImageOld : ProfileImage
{
    private bool borderSetupDone;

    private void Awake()
    {
        borderSetupDone = false;
    }

    protected override void SetupBorder()
    {
        if (!borderSetupDone)
        {
            borderSetupDone = true;
            base.SetupBorder();
        }
    }
}
