using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for uGUI objects: rows made from prefabs, drawing order, showing and hiding, stars and
/// icons.
/// </summary>
public static class uGUITools
{
    private const string ICON_PATH = "Icon/";

    public static GameObject AddPrefab(Transform parent, GameObject prefab)
    {
        GameObject obj = UnityEngine.Object.Instantiate(prefab);
        obj.transform.SetParent(parent, false);
        obj.transform.localScale = Vector3.one;
        return obj;
    }

    public static void BringToFront(Transform target)
    {
        target.SetAsLastSibling();
    }

    public static void SetActive(this Component target, bool active)
    {
        target.gameObject.SetActive(active);
    }

    public static void SetActive(GameObject target, bool active)
    {
        target.SetActive(active);
    }

    /// <summary>
    /// Shows the first count stars of the panel and hides the rest.
    /// </summary>
    public static void SetStar(Transform starPanel, int count)
    {
        for (int i = 0; i < starPanel.childCount; i++)
        {
            starPanel.GetChild(i).gameObject.SetActive(i < count);
        }
    }

    /// <summary>
    /// Loads the icon of the given id into the image at the given size.
    /// </summary>
    public static void UGuiLoadingIcon(RawImage image, string iconId, Vector2 size, Action<Texture> onLoaded)
    {
        image.texture = Resources.Load<Texture>(ICON_PATH + iconId);
        image.rectTransform.sizeDelta = size;
        if (onLoaded != null)
        {
            onLoaded(image.texture);
        }
    }
}

public static class UGUISpriteTool
{
    private const string SPRITE_PATH = "UI/";

    public static void ChangerSprite(Image image, string spriteName)
    {
        image.sprite = Resources.Load<Sprite>(SPRITE_PATH + System.IO.Path.GetFileNameWithoutExtension(spriteName));
    }
}

/// <summary>
/// Pointer clicks on any UI object, for objects that are not buttons.
/// </summary>
public class PointerEventExtension : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
    public event Action<UnityEngine.EventSystems.PointerEventData> OnClick;

    public static PointerEventExtension AddListener(Component target)
    {
        return target.GetComponent<PointerEventExtension>() ?? target.gameObject.AddComponent<PointerEventExtension>();
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (OnClick != null)
        {
            OnClick(eventData);
        }
    }
}

/// <summary>Marks a screen whose serialized references must all be set in its scene.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class NullCheckable : Attribute
{
}

/// <summary>Marks a reference that the scene sets from the child of the same name.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class AutoReference : Attribute
{
}
