using System;
using DaikonForge.Tween.Components;

/// <summary>The knock-out animation of bloody battle: it plays its tween, hides and reports the end.</summary>
public class U_BattleKOShow : UGUIContainer
{
    public event Action OnComplete;

    public TweenComponentGroup KOTween;

    protected override void Awake()
    {
        base.Awake();
        KOTween.TweenCompleted += sender =>
        {
            Hide();
            if (OnComplete != null)
            {
                OnComplete();
            }
        };
    }

    public void PlayKOAnimation()
    {
        Show();
        KOTween.Play();
    }
}
