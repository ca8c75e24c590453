/// <summary>
/// The in-match header; its team panels show the teams' HP in bloody-battle and loot modes.
/// </summary>
public class U_GameInfoUI : UGUISingleton<U_GameInfoUI>
{
    [System.Serializable]
    public class TeamHPPanel
    {
        public int MyTeamHP;
        public int EnemyTeamHP;
    }

    public TeamHPPanel TeamUI;
    public TeamHPPanel LootGameUI;
}
