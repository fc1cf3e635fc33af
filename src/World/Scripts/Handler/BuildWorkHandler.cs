/*
 * Keeps one pooled progress-head handler per worker unit id inside a UI grid, and resizes the
 * grid's RectTransform so it fits exactly that many cells. Init must be called with the grid's
 * root first, because every later resize reads the RectTransform and GridLayoutGroup it caches.
 * AddWorker, RemoveWorker and Clear each end by resizing. When no entries remain, the container is
 * hidden instead.
 */
using UnityEngine;
using GameLogic;
using UnityEngine.UI;
using System.Collections.Generic;


public class BuildWorkHandler
{
    private RectTransform m_RectTransform;
    private GridLayoutGroup m_GridLayout;
    private Dictionary<long, RiskerProgressHeadHandler> m_Store = new Dictionary<long, RiskerProgressHeadHandler>();

    public void Init(Transform root)
    {
        if (root == null)
            return;
        // The root must be a RectTransform; for any other Transform this cast throws.
        m_RectTransform = (RectTransform)root;
        m_GridLayout = m_RectTransform.GetComponent<GridLayoutGroup>();
        UpdateSize();
    }



    public void AddWorker(long id)
    {
        // A duplicate id is ignored, so each unit gets at most one head in the grid.
        if (m_Store.ContainsKey(id))
        {
            return;
        }

        IUnit unit = Singleton<MapManager>.Instance.GetUnit(id);
        if (unit != null)
        {
            // Only Risker and Visitor units get a head. Other unit types, and ids the map manager
            // doesn't know, add nothing.
            if (unit.UnitType == UnitType.Risker || unit.UnitType == UnitType.Visitor)
            {
                RiskerProgressHeadHandler handler = Singleton<PoolManager>.Instance.Impl<RiskerProgressHeadHandler>();
                handler.Init(unit as ResidentActor, m_RectTransform);
                handler.AddEventListener(RiskerProgreesEventType.Complete, CompleteHandler);
                m_Store.Add(id, handler);
                UpdateSize();
            }
        }
    }

    public void RemoveWorker(long id)
    {
        if (m_Store.ContainsKey(id))
        {
            RiskerProgressHeadHandler handler = m_Store[id];
            m_Store.Remove(id);
            // The entry is taken out of the dictionary before the handler is returned to the pool,
            // so the count used by UpdateSize is already reduced.
            Singleton<PoolManager>.Instance.Recover(handler);
            UpdateSize();
        }
    }

    void CompleteHandler(IEventListener<RiskerProgreesEventType> target, object args = null)
    {

    }

    private void UpdateSize()
    {
        int count = m_Store.Count;
        // With no workers the whole container is deactivated, and the size is left unchanged.
        if (count <= 0)
        {
            m_RectTransform.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_RectTransform.gameObject.SetActive(true);
        }

        float width = 0;
        float height = 0;
        // With a Vertical start axis only the width is recomputed. For example, cell width 50,
        // padding 10+10, spacing 5 and 3 workers give 150 + 20 + 5*2 = 180.
        if (m_GridLayout.startAxis == GridLayoutGroup.Axis.Vertical)
        {
            width = m_GridLayout.cellSize.x * count + m_GridLayout.padding.left + m_GridLayout.padding.right + m_GridLayout.spacing.x * (count - 1);
            height = m_RectTransform.sizeDelta.y;
        }
        else
        {
            width = m_RectTransform.sizeDelta.x;
            height = m_GridLayout.cellSize.y * count + m_GridLayout.padding.top + m_GridLayout.padding.bottom + m_GridLayout.spacing.y * (count - 1);
        }

        m_RectTransform.sizeDelta = new Vector2(width, height);
    }

    public void Clear()
    {
        if (m_Store.Count > 0)
        {
            // Every pooled handler is recovered before the dictionary is emptied. UpdateSize then
            // hides the container.
            using(var e = m_Store.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    Singleton<PoolManager>.Instance.Recover(e.Current.Value);
                }
            }
            
            m_Store.Clear();
        }
        UpdateSize();
    }
}
