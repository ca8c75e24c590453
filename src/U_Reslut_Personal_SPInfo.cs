/*
 * Exposes one icon and two text labels for another component to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_Reslut_Personal_SPInfo : MonoBehaviour
{
    public RawImage SPIcon;
    public Text SPName;
    public Text SPAtk;
}
