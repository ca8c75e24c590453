/*
 * Gives a uGUI panel two separate switches: its CanvasGroup's look and input, and its object's
 * active flag. Show turns the object on before the group; Hide does the reverse.
 */
using UnityEngine;

/// <summary>
/// Base of a uGUI panel: IsVisible shows or hides it through its CanvasGroup, ObjectEnable is its
/// object's active flag.
/// </summary>
public class UGUIContainer : MonoBehaviour
{
    private CanvasGroup mGroupContainer;

    public RectTransform RectTrans
    {
        get { return transform; }
    }

    public CanvasGroup GroupContainer
    {
        get
        {
            if (mGroupContainer == null)
            {
                // Reuses a CanvasGroup already on the object, or adds one, and caches it so later
                // reads skip the lookup.
                mGroupContainer = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
            }
            return mGroupContainer;
        }
    }

    public bool IsVisible
    {
        // Any alpha above zero counts as visible, so a group faded to 0.5 elsewhere still reads
        // true.
        get { return GroupContainer.alpha > 0; }
        set
        {
            // Hiding also drops interaction and raycast blocking, so a hidden panel doesn't catch
            // clicks meant for panels under it.
            GroupContainer.alpha = value ? 1 : 0;
            GroupContainer.interactable = value;
            GroupContainer.blocksRaycasts = value;
        }
    }

    public bool ObjectEnable
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public virtual void Show()
    {
        ObjectEnable = true;
        IsVisible = true;
    }

    public virtual void Hide()
    {
        IsVisible = false;
        ObjectEnable = false;
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
