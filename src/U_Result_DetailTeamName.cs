/*
 * One name entry in the result table. It shows a player's name in the given colour and their
 * score, and highlights the entry for the player's own tank. RefreshName finds the matching tank's
 * PlayerInfo2 by name, and the view button passes that info to U_Result_PersonalInfoUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_Result_DetailTeamName : MonoBehaviour
{
    [SerializeField]
    private Text m_TeamName;
    [SerializeField]
    private Text m_Score;
    [SerializeField]
    private Image m_HighLight;
    [SerializeField]
    private Button m_ViewDetailBtn;

    private PlayerInfo2 mPlayerInfo;

    private void Awake()
    {
        m_ViewDetailBtn.onClick.AddListener(OnViewDetailClick);
    }

    public void RefreshName(string name, int score, Color color)
    {
        m_TeamName.text = name;
        m_TeamName.color = color;
        m_Score.text = score.ToString();

        if (GameFlowMgr.Instance != null)
        {
            foreach (var item in GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks())
            {
                // Tanks are matched by name, so if two tanks share a name, the first one found is
                // used.
                if (item.PlayerName == name)
                {
                    mPlayerInfo = item.PlayerInfo;
                    m_HighLight.enabled =  MainGame.IsOwnTank(item);
                    break;
                }
            }
        }
    }

    private void OnViewDetailClick()
    {
        SoundMgr.ClickSound();

        // mPlayerInfo stays null until RefreshName finds a tank with that name.
        if(mPlayerInfo != null)
        {
            UGUISingleton<U_Result_PersonalInfoUI>.Instance.Refresh(mPlayerInfo);
        }
        else
        {
            Debug.LogError("PlayerInfo Is Null");
        }
    }
}
