using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A question with two choices. It waits its turn in UIWaitingOpenManager; a choice closes it,
/// lets the next waiting popup open, then runs the chosen action.
/// </summary>
public class CheckBoxUI : UGUISingleton<CheckBoxUI>
{
    public Text m_TitleText, m_ContentText, m_OkText, m_CancelText;
    public Button m_OkBtn, m_CancelBtn;
    private Action mOk, mCancel;

    protected override void Awake()
    {
        base.Awake();
        m_OkBtn.onClick.AddListener(() => Choose(mOk));
        m_CancelBtn.onClick.AddListener(() => Choose(mCancel));
    }

    public static void OpenUI(string title, string content, Action ok, Action cancel, string okText, string cancelText)
    {
        UIWaitingOpenManager.AddWaitingUI(new KeyValuePair<Type, Action>(typeof(CheckBoxUI), () =>
        {
            Instance.m_TitleText.text = title;
            Instance.m_ContentText.text = content;
            Instance.m_OkText.text = okText;
            Instance.m_CancelText.text = cancelText;
            Instance.mOk = ok;
            Instance.mCancel = cancel;
            Instance.Show();
        }));
    }

    private void Choose(Action choice)
    {
        Hide();
        UIWaitingOpenManager.OnCloseUI();
        if (choice != null)
        {
            choice();
        }
    }
}

/// <summary>A message shown while a request is processed; after the timeout it closes itself.</summary>
public class ProcessUI : UGUISingleton<ProcessUI>
{
    public Text m_MessageText;

    public static void OpenUI(string message, Action onTimeout, float timeout)
    {
        Instance.m_MessageText.text = message;
        Instance.Show();
        Instance.StopAllCoroutines();
        Instance.StartCoroutine(Instance.Timeout(onTimeout, timeout));
    }

    public static void CloseUI()
    {
        Instance.Hide();
    }

    private IEnumerator Timeout(Action onTimeout, float timeout)
    {
        yield return new WaitForSeconds(timeout);
        CloseUI();
        if (onTimeout != null)
        {
            onTimeout();
        }
    }
}

/// <summary>A text counting down to a time once a second, then running the end action.</summary>
public class CountdownText : Text
{
    public void Countdown(DateTime end, Action onEnd)
    {
        StopAllCoroutines();
        StartCoroutine(Count(end, onEnd));
    }

    private IEnumerator Count(DateTime end, Action onEnd)
    {
        while (end > DateTime.Now)
        {
            text = GetRemainTimeString(end);
            yield return new WaitForSeconds(1f);
        }
        text = string.Empty;
        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>The time left until the given time, as hours:minutes:seconds.</summary>
    public static string GetRemainTimeString(DateTime end)
    {
        TimeSpan left = end - DateTime.Now;
        return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }
}
