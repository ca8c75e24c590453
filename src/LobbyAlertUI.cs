using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The alert line: each message given is kept in order and the newest one shows.
/// </summary>
public class LobbyAlertUI : UGUISingleton<LobbyAlertUI>
{
    public static readonly List<string> Messages = new List<string>();

    public Text MessageText;

    public static void AddMessage(string message)
    {
        Messages.Add(message);
        if (Instance != null)
        {
            Instance.MessageText.text = message;
            Instance.Show();
        }
    }

    /// <summary>
    /// Shows the text of a server error key.
    /// </summary>
    public static void AddSocketError(string errorKey)
    {
        AddMessage(Localization2.GetLang(errorKey));
    }
}
