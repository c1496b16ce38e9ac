/// <summary>
/// Static events for the XP reward panel opening, closing and equipping a category. Each Send
/// method raises its event only when there are subscribers and does nothing otherwise.
/// </summary>
public class UIEvents
{
    public delegate void BasicEvent();

    public static event BasicEvent XPRewardOpened;
    public static void SendXPRewardOpened()
    {
        if (XPRewardOpened != null)
        {
            XPRewardOpened();
        }
    }

    public static event BasicEvent XPRewardClosed;
    public static void SendXPRewardClosed()
    {
        if (XPRewardClosed != null)
        {
            XPRewardClosed();
        }
    }

    public static event System.Action<string> XPRewardEquip;
    public static void SendXPRewardEquip(string category)
    {
        if (XPRewardEquip != null)
        {
            XPRewardEquip(category);
        }
    }
}
