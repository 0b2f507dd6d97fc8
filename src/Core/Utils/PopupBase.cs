using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// A popup over the screens. ShowPopup makes one from its prefab on the root canvas; Close tells
    /// the opener which button closed it and removes the popup.
    /// </summary>
    public class PopupBase : BaseBehaviour
    {
        private static readonly List<PopupBase> s_popups = new List<PopupBase>();

        private Action<int> m_onClosed;

        public static T ShowPopup<T>(string prefabPath, Action<int> onClosed = null) where T : PopupBase
        {
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            Canvas canvas = MonoSingleton<ScreenManager>.Instance.GetCanvas();
            GameObject popupObject = Instantiate(prefab, canvas != null ? canvas.transform : null);
            T popup = popupObject.GetComponent<T>();
            popup.m_onClosed = onClosed;
            s_popups.Add(popup);
            return popup;
        }

        public static bool IsTherePopupActive()
        {
            s_popups.RemoveAll(popup => popup == null);
            return s_popups.Exists(popup => popup.gameObject.activeInHierarchy);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            s_popups.Remove(this);
        }

        /// <summary>
        /// Closes the popup; buttonIndex tells the opener which button closed it.
        /// </summary>
        public void Close(int buttonIndex)
        {
            s_popups.Remove(this);
            Destroy(gameObject);
            if (m_onClosed != null)
            {
                m_onClosed(buttonIndex);
            }
        }
    }
}
