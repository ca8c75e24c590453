/// <summary>
/// The tank's control panels, its children; they close while a screen covers the match.
/// </summary>
public class U_TankInput : UGUISingleton<U_TankInput>
{
    public void OpenAllControlPanel()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
