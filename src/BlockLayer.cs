using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every instance registers itself in a static list on Awake.
/// </summary>
public class BlockLayer : MonoBehaviour
{
    static List<BlockLayer> blocks = new List<BlockLayer>();

    private void Awake()
    {
        blocks.Add(this);
    }

    private void OnDestroy()
    {
        blocks.Remove(this);
    }

    /// <summary>
    /// Puts a clear full-screen layer that takes every touch over the Canvas: the Resources prefab
    /// of that name, or a plain clear image when there is none.
    /// </summary>
    public static void Show(string name = "BlockLayer2")
    {
        GameObject prefab = Resources.Load<GameObject>(name);
        GameObject go = prefab != null ? Instantiate(prefab) : new GameObject(name);
        go.name = name;
        if (go.GetComponent<BlockLayer>() == null)
        {
            go.AddComponent<BlockLayer>();
        }
        Image image = go.GetComponent<Image>();
        if (image == null)
        {
            image = go.AddComponent<Image>();
            image.color = Color.clear;
        }
        image.raycastTarget = true;

        RectTransform rect = image.rectTransform;
        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        if (canvas != null)
        {
            rect.SetParent(canvas.transform, false);
        }
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;
        rect.SetAsLastSibling();
    }

    /// <summary>
    /// Takes the last layer shown away after the delay.
    /// </summary>
    public static void Remove(float delay = 0)
    {
        if (blocks.Count == 0)
        {
            return;
        }
        BlockLayer block = blocks[blocks.Count - 1];
        blocks.Remove(block);
        Destroy(block.gameObject, delay);
    }
}
