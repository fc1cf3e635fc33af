/*
 * Recursive helpers that walk a GameObject's transform hierarchy depth-first. They destroy
 * objects, set canvas or sprite sorting orders, toggle canvases, assign a layer or switch sprite
 * mask interaction on every descendant. Each starts with a null check, so a null root does
 * nothing, and each caches childCount before looping.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class GameObjectUtils
{
    /// <summary>
    /// Destroys each descendant bottom-up, then the object itself. Object.Destroy is deferred to
    /// the end of the frame, so children stay attached and GetChild(i) keeps valid indices while
    /// the loop runs.
    /// </summary>
    public static void DestroyAll(UnityEngine.GameObject gameObject)
    {
        if (gameObject == null)
            return;

        for (int m = gameObject.transform.childCount, i = 0; i < m; i++)
        {
            DestroyAll(gameObject.transform.GetChild(i).gameObject);
        }

        UnityEngine.Object.Destroy(gameObject);
    }

    /// <summary>
    /// Same walk as DestroyAll, but the root object itself is left alive.
    /// </summary>
    public static void DestroyAllChild(UnityEngine.GameObject gameObject)
    {
        if (gameObject == null)
            return;

        for (int m = gameObject.transform.childCount, i = 0; i < m; i++)
        {
            DestroyAll(gameObject.transform.GetChild(i).gameObject);
        }
    }

    public static void Destroy(UnityEngine.GameObject gameObject)
    {
        if (gameObject != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Gives every Canvas in the subtree the same sortingOrder, so any relative order among nested
    /// canvases is lost.
    /// </summary>
    public static void SetCanvasAllChildSortingOrder(UnityEngine.GameObject gameObject, int layer)
    {
        if (gameObject == null)
            return;

        if (gameObject.GetComponent<Canvas>() != null)
        {
            gameObject.GetComponent<Canvas>().sortingOrder = layer;
        }

        for (int m = gameObject.transform.childCount, i = 0; i < m; i++)
        {
            SetCanvasAllChildSortingOrder(gameObject.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Enables or disables each Canvas component but leaves the GameObjects themselves active.
    /// </summary>
    public static void SetAllChildCanvasEnable(UnityEngine.GameObject gameObject, bool enable)
    {
        if (gameObject == null)
            return;

        if (gameObject.GetComponent<Canvas>() != null)
        {
            gameObject.GetComponent<Canvas>().enabled = enable;
        }

        for (int m = gameObject.transform.childCount, i = 0; i < m; i++)
        {
            SetAllChildCanvasEnable(gameObject.transform.GetChild(i).gameObject, enable);
        }
    }

    /// <summary>
    /// Assigns the layer to the root and every descendant, including objects without renderers.
    /// </summary>
    public static void SetAllChildLayer(GameObject go, int layer)
    {
        if (go == null)
            return;

        go.layer = layer;

        for (int m = go.transform.childCount, i = 0; i < m; i++)
        {
            SetAllChildLayer(go.transform.GetChild(i).gameObject, layer);
        }
    }


    /// <summary>
    /// true makes each SpriteRenderer draw only inside a sprite mask, and false makes it ignore
    /// masks. The property is written only when it differs.
    /// </summary>
    public static void SetAllChildIsUnderMask(GameObject go, bool value)
    {
        if (go == null)
            return;

        SpriteRenderer render = go.GetComponent<SpriteRenderer>();
        if (render != null)
        {
            if (value)
            {
                if (render.maskInteraction != SpriteMaskInteraction.VisibleInsideMask)
                {
                    render.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                }
            }
            else
            {

                if (render.maskInteraction != SpriteMaskInteraction.None)
                {
                    render.maskInteraction = SpriteMaskInteraction.None;
                }
            }


        }

        for (int m = go.transform.childCount, i = 0; i < m; i++)
        {
            SetAllChildIsUnderMask(go.transform.GetChild(i).gameObject, value);
        }
    }


    /// <summary>
    /// Sprite counterpart of SetCanvasAllChildSortingOrder: every SpriteRenderer in the subtree
    /// gets one shared sortingOrder.
    /// </summary>
    public static void SetSpriteAllChildSortingOrder(UnityEngine.GameObject gameObject, int layer)
    {
        if (gameObject == null)
            return;

        if (gameObject.GetComponent<SpriteRenderer>() != null)
        {
            gameObject.GetComponent<SpriteRenderer>().sortingOrder = layer;
        }

        for (int m = gameObject.transform.childCount, i = 0; i < m; i++)
        {
            SetSpriteAllChildSortingOrder(gameObject.transform.GetChild(i).gameObject, layer);
        }
    }
}
