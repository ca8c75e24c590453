using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One crew slot in the player detail: the driver's icon and name, or an empty slot.
/// </summary>
public class U_DriverSimpleInfo : MonoBehaviour
{
    [SerializeField]
    private RawImage m_Icon;
    [SerializeField]
    private Text m_Name;

    /// <summary>Whether the row shows a slot; a row that is not open is free for reuse.</summary>
    public bool IsOpen;

    public RectTransform Container
    {
        get { return transform; }
    }

    /// <summary>Shows the driver, or an empty slot when there is none.</summary>
    public void Refresh(PlayerInfo2.DriverInfo2 driver)
    {
        IsOpen = true;
        uGUITools.SetActive(Container, true);
        m_Icon.enabled = driver != null;
        m_Name.text = driver != null ? Localization2.GetLang(driver.Id) : string.Empty;
        if (driver != null)
        {
            uGUITools.UGuiLoadingIcon(m_Icon, driver.Id, Vector2.one * 96, null);
        }
    }
}
