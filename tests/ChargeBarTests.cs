/*
 * Checks U_SPGunCollect: Collect(true) alone leaves the fill at 0. Show then eases it up frame by
 * frame until it is near 1 within 5 s, and Collect(false) hides the bar within five frames.
 */
using UnityEngine;
using Xunit;

public class ChargeBarTests
{
    [Fact]
    public void CollectThenShowEasesTheFillUpAndCollectOffHidesTheBar()
    {
        Engine.Reset();
        var bar = Engine.Load<U_SPGunCollect>(null, b => b.CollectSlider.fillAmount = 0);
        bar.Collect(true);
        Engine.Frames(3);
        Assert.Equal(0f, bar.CollectSlider.fillAmount);

        bar.Show();
        Engine.Frame();
        float first = bar.CollectSlider.fillAmount;
        Engine.Frame();
        Assert.InRange(first, 0.01f, 0.2f);
        Assert.True(bar.CollectSlider.fillAmount > first);
        Engine.RunSeconds(5);
        Assert.InRange(bar.CollectSlider.fillAmount, 0.99f, 1f);

        // ResetCollectValue(0.5f) does not pull the shown fill below 0.99 before the bar hides.
        bar.ResetCollectValue(0.5f);
        bar.Collect(false);
        Engine.Frames(5);
        Assert.False(bar.ObjectEnable);
        Assert.Equal(0f, bar.GroupContainer.alpha);
        Assert.InRange(bar.CollectSlider.fillAmount, 0.99f, 1f);
    }
}
