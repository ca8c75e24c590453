using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of tab buttons, each with the page number and content it opens: opening a page shows its
/// content, hides the others' and reports the button opened.
/// </summary>
public class Tab : MonoBehaviour
{
    public List<TabButton> Buttons;

    public event Action<TabButton> OnTabCallback;

    void Awake()
    {
        foreach (var button in Buttons)
        {
            var page = button.page;
            button.onClick.AddListener(() => Open(page, true));
        }
    }

    public void Open(int page, bool playSound)
    {
        if (playSound)
        {
            SoundMgr.ClickSound();
        }
        TabButton opened = null;
        foreach (var button in Buttons)
        {
            var content = button.content.GetComponent<UGUIContainer>();
            if (button.page == page)
            {
                opened = button;
                content.Show();
            }
            else
            {
                content.Hide();
            }
        }
        if (opened != null && OnTabCallback != null)
        {
            OnTabCallback(opened);
        }
    }
}

public class TabButton : Button
{
    public RectTransform content;
    public int page;
}
