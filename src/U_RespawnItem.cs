/*
 * Each instance shows one sub-weapon slot on the respawn screen: its name, a "current / total"
 * count, an icon and upgrade stars. SetParam fills the slot and SetEmpty greys out a slot with no
 * weapon. Once SetParam has run, Update re-reads the remaining count from U_RespawnUI's shared
 * dictionary every frame while both this item and its parent slot are visible.
 */
using UnityEngine;
using UnityEngine.UI;
public class U_RespawnItem : UGUIContainer
{
    public Toggle ItemToggle;

    public Text SpWeaponName;
    public Text SpWeapoNum;
    public RawImage SpWeaponTexture;
    public RectTransform StarPanel;

    private UGUIContainer mParent;

    public SubWeaponInfo2 SubInfo
    {
        get;
        private set;
    }

    public void SetParam(SubWeaponInfo2 sp, int amount, UGUIContainer parent)
    {
        SpWeaponName.enabled = true;
        SpWeapoNum.enabled = true;
        mParent = parent;
        // A slot with no uses left is drawn faded but can still be clicked.
        GroupContainer.alpha = (amount > 0) ? 1f : 0.4f;
        SubInfo = sp;
        // The count turns green when it is full (3 of 3), red at 0, and white otherwise.
        Color color = (amount == sp.Amount) ? Color.green : Color.white;
        SpWeapoNum.text = string.Concat(amount, " / ", sp.Amount);
        SpWeapoNum.color = (amount == 0) ? Color.red : color;
        SpWeaponName.text = Localization2.Localize(sp.Id);
        SpWeaponTexture.enabled = true;
        uGUITools.UGuiLoadingIcon(SpWeaponTexture, sp.Id, SpWeaponTexture.rectTransform.rect.size, null);
        uGUITools.SetStar(StarPanel, sp.UpgradeCount);
    }

    public void SetEmpty()
    {
        SpWeaponName.enabled = false;
        SpWeapoNum.enabled = false;
        SpWeaponTexture.enabled = false;
        GroupContainer.alpha = 0.5f;
        GroupContainer.blocksRaycasts = false;
    }

    public void Select(bool open)
    {
        ItemToggle.isOn = open;
    }

    public Texture GetTempTexture(string id)
    {
        // Keeps only the last character of the id, so "w12" loads "TempTexture/weapon2".
        id = id.Substring(id.Length - 1);
        return (Resources.Load("TempTexture/weapon" + id) as Texture);
    }
    private void Update()
    {
        if (mParent != null && SubInfo != null)
        {
            if (mParent.IsVisible && IsVisible)
            {
                // This reads the entry that InitRespawnItems seeded for this id.
                int currentAmount = U_RespawnUI.Instance.RespqwnCurrentAmount[SubInfo.Id];
                Color color = (currentAmount == SubInfo.Amount) ? Color.green : Color.white;
                SpWeapoNum.text = string.Concat(currentAmount, " / ", SubInfo.Amount);
                SpWeapoNum.color = (currentAmount == 0) ? Color.red : color;
                // This changes the parent slot, not this item, so a spent weapon's slot stops
                // taking clicks.
                mParent.GroupContainer.blocksRaycasts = (currentAmount > 0);
                mParent.GroupContainer.alpha = (currentAmount > 0) ? 1f : 0.5f;
            }
        }
    }
}
