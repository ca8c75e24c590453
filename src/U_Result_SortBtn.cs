/*
 * Switches a sort button between its selected and unselected sprites and shows a direction arrow
 * only while it is selected.
 */
using UnityEngine;
using UnityEngine.UI;
public class U_Result_SortBtn : UGUIContainer
{
    [SerializeField]
    private Sprite m_SelectImage;
    [SerializeField]
    private Sprite m_UnSelectImage;

    [SerializeField]
    private Image m_ArrowImage;

    [SerializeField]
    private Image m_ThisBG;

    public Button Btn;

    /// <summary>
    /// Flips the arrow vertically to mark reverse order.
    /// </summary>
    Vector3 mReverse = new Vector3(1, -1, 1);

    private void Awake()
    {
        RefreshBtnStats(false);
    }

    public void RefreshBtnStats(bool isOn, bool isReverse = false)
    {
        m_ThisBG.overrideSprite = (!isOn) ? m_UnSelectImage : m_SelectImage;
        m_ArrowImage.enabled = isOn;
        // The scale changes only while on; when off, the arrow is hidden and keeps its last scale.
        if (isOn) m_ArrowImage.rectTransform.localScale = (!isReverse) ? Vector3.one : mReverse;
    }
    public void ClearStats()
    {
        RefreshBtnStats(false);
    }
}
