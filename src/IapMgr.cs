// Stand-in for the billing service: it only keeps whether the service was initialised; every product stays unpaid.
public static class IapMgr
{
    private static bool bInit = false;

    public static void SInit()
    {
        bInit = true;
    }
}
