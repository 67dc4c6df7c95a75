// Stand-in for the ad service: it only keeps whether the service was initialised; no ad is shown.
public static class AdsMgr
{
    private static bool bInit = false;

    public static void SInit()
    {
        bInit = true;
    }
}
