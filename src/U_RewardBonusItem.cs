using UnityEngine;
using UnityEngine.UI;

/// <summary>A reward line of the result (merit, fuel, gold, coin); it shows only for a reward above zero.</summary>
public class U_RewardBonusItem : UGUIContainer
{
    public Text Text;
}

/// <summary>One line of the player's performance: what was done and how many times.</summary>
public class U_PerformanceInfoItem : MonoBehaviour
{
    public Text TitleText;
    public Text ValueText;

    public void Refresh(string title, string value)
    {
        TitleText.text = title;
        ValueText.text = value;
    }
}
