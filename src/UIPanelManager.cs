using System.Collections.Generic;

/// <summary>A panel that the panel manager opens on its stack.</summary>
public interface IPopPanel
{
    void OpenPopUI(bool isPush, params object[] args);
}

public class UIEnum
{
    public enum UI
    {
        GAME_MODE_UI
    }
}

/// <summary>
/// The stack of open panels: Open puts a panel on top and opens it. Once locked (a scene is
/// loading) nothing more opens.
/// </summary>
public class UIPanelManager : MonoSingleton<UIPanelManager>
{
    private readonly List<IPopPanel> mPopItems = new List<IPopPanel>();
    private bool mLocked;

    public static bool PopItemsIsEmpty
    {
        get { return Instance.mPopItems.Count == 0; }
    }

    public static void Open(IPopPanel panel, bool isPush = true)
    {
        if (Instance.mLocked)
        {
            return;
        }
        Instance.mPopItems.Remove(panel);
        Instance.mPopItems.Add(panel);
        panel.OpenPopUI(isPush);
    }

    public static void Lock()
    {
        Instance.mLocked = true;
    }
}

/// <summary>A lobby panel in the scene, shown when the panel manager opens it.</summary>
public class LobbyPanel<T> : UGUISingleton<T>, IPopPanel where T : LobbyPanel<T>
{
    public virtual void OpenPopUI(bool isPush, params object[] args)
    {
        Show();
    }
}
