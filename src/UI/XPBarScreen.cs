using UnityEngine;

namespace UI
{
    /// <summary>
    /// A screen with the XP bar on it. ShowXPBarOnTop lifts the bar over the popups on the canvas.
    /// </summary>
    public class XPBarScreen : Screen
    {
        [SerializeField]
        protected XPBar m_XPBarGO;
        [SerializeField]
        protected UIAnimator m_uiAnimator;

        protected override void OnEnable()
        {
            base.OnEnable();
            HideXPBar(false);
        }

        /// <summary>
        /// A bar lifted onto the canvas goes with the screen.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_XPBarGO != null && m_XPBarGO.transform.parent != transform)
            {
                Destroy(m_XPBarGO.gameObject);
            }
        }

        protected void HideXPBar(bool hide = true)
        {
            m_XPBarGO.gameObject.SetActive(!hide);
        }

        public void ShowXPBarOnTop()
        {
            Transform canvas = transform.parent;
            if (canvas != null)
            {
                m_XPBarGO.transform.SetParent(canvas, true);
                m_XPBarGO.transform.SetAsLastSibling();
            }
        }
    }
}
