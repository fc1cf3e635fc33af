/*
 * Shows a progress bar with a head skin for one resident actor. Init stores the actor and parent,
 * then either loads the prefab asynchronously on first use or reuses the display object it already
 * has. UpdateState then parents the object, sets up a pooled head skin and registers for late
 * updates and input. Each late update copies the actor's work progress into the fill image, and
 * once progress reaches 1 the handler unregisters and dispatches Complete. Recover undoes this for
 * pooling but keeps m_ActorId and the display object.
 */
using GameLogic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameLogic
{
    public class RiskerProgressHeadHandler : EventListener<RiskerProgreesEventType>, IPoolInstance, ILateUpdate
    {
        #region  Properties
        private GameObject m_DisplayObject;
        private Transform m_ActorContainer;
        private Image m_ProgressImage;
        private GameObject m_HeadBackground;
        protected long m_ActorId;
        private ResidentActor m_Actor;
        private Transform m_Parent;
        protected uint m_LoaderId;
        private RiskerHeadSkin m_Skin;
        #endregion

        #region Init
        private const string PrefabName = "ProgreesHeadItem";
        /// <summary>
        /// While m_DisplayObject is null, UpdateState is deferred until SkinLoadComplete runs. On a
        /// pooled instance the object survives Recover, so UpdateState runs immediately.
        /// </summary>
        public void Init(ResidentActor actor, Transform parent)
        {
            m_ActorId = actor.Id;
            m_Actor = actor;
            m_Parent = parent;
            if (m_DisplayObject == null)
            {
                m_LoaderId = Singleton<GameResMgr>.Instance.GetPrefabAsync(PrefabName, PrefabSubFolderName.Actors, SkinLoadComplete);
            }
            else
            {
                UpdateState();
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// The loader id is cleared first so a later Recover does not cancel a finished load. The
        /// child path is fixed, so a prefab without Slider/FillArea/FillImage or Slider/Background
        /// makes a Find return null and the chained call throw.
        /// </summary>
        protected void SkinLoadComplete(object data, params object[] args)
        {
            m_LoaderId = 0;
            m_DisplayObject = (GameObject)UnityEngine.Object.Instantiate(data as UnityEngine.Object);
            m_ActorContainer = m_DisplayObject.transform.Find("ActorContainer");
            m_ProgressImage = m_DisplayObject.transform.Find("Slider").Find("FillArea").Find("FillImage").GetComponent<Image>();
            m_HeadBackground = m_DisplayObject.transform.Find("Slider").Find("Background").gameObject;
            UpdateState();
        }
        #endregion

        /// <summary>
        /// This needs m_DisplayObject to be set, so it runs only after the load has finished. The
        /// skin is taken from the pool once and re-initialised on every call until Recover returns
        /// it.
        /// </summary>
        private void UpdateState()
        {
            m_DisplayObject.transform.SetParent(m_Parent);
            m_DisplayObject.SetActive(true);
            m_DisplayObject.transform.localPosition = Vector3.zero;

            if (m_Skin == null)
            {
                m_Skin = Singleton<PoolManager>.Instance.Impl<RiskerHeadSkin>();
            }
            m_Skin.Init(m_Actor, m_ActorContainer);
            m_Skin.IsUnderMask = true;
            m_Skin.Scale = 0.145f;
            m_Skin.Layer = 10;
            m_Skin.SortOrder = 3;
            m_Skin.Direction = DirectionType.RightDown;

            // Late updates start only here. StopHandler and Recover remove this handler again.
            Singleton<UpdateManager>.Instance.AddHandler(this);
            MapUtils.AddInputColliderHandler(m_HeadBackground, m_ActorId, TagType.InputActor, true);
        }

        public void OnLateUpdate(float deltaTime)
        {
            if (m_ProgressImage != null)
            {
                // Clamping keeps the fill valid when work progress overshoots, for example 1.3
                // becomes 1.
                m_ProgressImage.fillAmount = Mathf.Clamp(Progrees, 0, 1);
            }
            // The handler is removed before Complete is dispatched, so listeners see the bar
            // already stopped.
            if (Progrees >= 1)
            {
                StopHandler();
                DispatchEvent(RiskerProgreesEventType.Complete, null);
            }
        }

        public void StopHandler()
        {
            Singleton<UpdateManager>.Instance.RemoveHandler(this);
        }

        /// <summary>
        /// This is 0 when no actor is set, for example after Recover.
        /// </summary>
        public float Progrees
        {
            get
            {
                if (m_Actor != null)
                {
                    return m_Actor.WorkProgress;
                }
                return 0;
            }
        }

        public long ActorId
        {
            get
            {
                return m_ActorId;
            }
        }

        #region IReset & IImpl & IRecover
        public void Impl()
        {

        }

        /// <summary>
        /// The handler must be unregistered before the actor is cleared, otherwise a late update
        /// could read progress 0. A pending async load is cancelled so SkinLoadComplete cannot fire
        /// on a recycled instance. The display object is kept under the cache transform and hidden,
        /// so the next Init skips the load.
        /// </summary>
        public void Recover()
        {
            Singleton<UpdateManager>.Instance.RemoveHandler(this);
            if (m_LoaderId > 0)
            {
                Singleton<GameResMgr>.Instance.RemoveLoader(m_LoaderId);
                m_LoaderId = 0;
            }
            if (m_DisplayObject != null)
            {
                m_DisplayObject.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
                m_DisplayObject.transform.localScale = Vector3.one;
                m_DisplayObject.transform.localPosition = Vector3.zero;
                m_DisplayObject.SetActive(false);
            }
            if (m_Skin != null)
            {
                Singleton<PoolManager>.Instance.Recover(m_Skin);
                m_Skin = null;
            }
            m_Actor = null;
            m_Parent = null;
        }
        #endregion
    }
}
