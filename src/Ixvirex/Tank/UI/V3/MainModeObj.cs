using System;
using DaikonForge.Tween.Components;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// One mode's button on the lobby carousel. Show sets its tween (played by the carousel's intro
    /// group) to move it to its slot; a click reports its id, position and whether the player's
    /// level has unlocked it.
    /// </summary>
    public class MainModeObj : MonoBehaviour, IPointerClickHandler
    {
        public GameModeUI.GameMode Id;
        public string TipsId;
        public int UnlockLevel;
        /// <summary>The slot given on the first layout; 999 until then.</summary>
        public int PosId = 999;
        /// <summary>Its drawing order among the carousel's buttons; the front one is the highest.</summary>
        public int Layer;
        /// <summary>The depth of the slot the intro moves it to.</summary>
        public float BeginTargetZ;
        public event Action<GameModeUI.GameMode, Vector3, bool> OnClickAction;

        [SerializeField]
        private TweenVector3Property m_ShowTween;
        /// <summary>The intro starts each button this long after the one before it.</summary>
        [SerializeField]
        private float m_ShowDelayStep;
        [SerializeField]
        private GameObject m_LockIcon;
        private bool mInteractive;
        private bool mIsOpen;

        public RectTransform Rect
        {
            get { return transform; }
        }

        public void Show(Vector3 pos, int index, float z)
        {
            BeginTargetZ = z;
            m_ShowTween.EndValue = pos;
            m_ShowTween.StartDelay = index * m_ShowDelayStep;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OpenInteractive(bool open)
        {
            mInteractive = open;
        }

        /// <summary>Locked below its unlock level, and always when forceLock is set.</summary>
        public void ButtonSet(bool forceLock)
        {
            mIsOpen = !forceLock && CheckUIUnlock.PlayerLevel >= UnlockLevel;
            m_LockIcon.SetActive(!mIsOpen);
        }

        public void LockInfoCheck()
        {
            LobbyAlertUI.AddMessage(string.Format(Localization2.GetLang("lob001"), UnlockLevel));
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (mInteractive && OnClickAction != null)
            {
                OnClickAction(Id, Rect.anchoredPosition3D, mIsOpen);
            }
        }
    }
}
