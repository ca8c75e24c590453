/*
 * Drives a fill bar that eases toward full while collecting and back toward empty otherwise, using
 * SmoothDamp with smooth time mS. AccumulateValue exposes the eased value.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_SPGunCollect : UGUIContainer
{
 #region
    public Image CollectSlider;
    bool mIsCollect;
    public Color BarColor;


    #endregion

    float mCollectValue;
    public float AccumulateValue { get { return mCollectValue; } }
    float mVelocity;
    public float mS = 1f;

    void Update()
    {
        if (mIsCollect)
        {
            mCollectValue = Mathf.SmoothDamp(mCollectValue, 1, ref mVelocity, mS);
        }
        else
        {
            mCollectValue = Mathf.SmoothDamp(mCollectValue, 0, ref mVelocity, mS);
            
        }
        // The fill is written only at full opacity. Collect sets alpha to 0, so the bar stays
        // frozen until alpha is set back to 1, as SetColor(obj, opacity) can do.
        if (GroupContainer.alpha == 1)
            CollectSlider.fillAmount = mCollectValue;
    }
    public void Collect(bool isCollect)
    {
        mIsCollect = isCollect;
        ObjectEnable = isCollect;
        GroupContainer.alpha = 0;
    }
    public void ResetCollectValue(float value)
    {
        mCollectValue = value;
    }

    void SetColor(GameObject obj, float opacity)
    {
        GroupContainer.alpha = opacity;
    }
    void SetColor(GameObject obj, Color color)
    {
        CollectSlider.color = color;
    }

}
