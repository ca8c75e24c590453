/// <summary>
/// The in-match tutorial panel; screens that cover the match hide it and show it again.
/// </summary>
public class BattleTutorialPanel : UGUISingleton<BattleTutorialPanel>
{
    public static bool isOpen
    {
        get { return Instance != null && Instance.ObjectEnable; }
    }

    public void ShowUI(bool show, bool playAnimation)
    {
        IsVisible = show;
    }
}
