using System;
using Core.Ads;
using Core.Utils;
using UnityEngine;

namespace Core.XP
{
    /// <summary>
    /// Offers the XP just earned once more for a rewarded video. It hides itself when no video can be
    /// shown and after it has been used.
    /// </summary>
    public class DoubleXPButton : MonoBehaviour
    {
        private const string AD_LOCATION = "double_xp";

        private int m_xp;
        private Action m_onAward;

        public void Config(int xp, Action onAward)
        {
            m_xp = xp;
            m_onAward = onAward;
            gameObject.SetActive(xp > 0 && MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(AD_LOCATION));
        }

        public void OnPressed()
        {
            gameObject.SetActive(false);
            MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnVideoFinished, AD_LOCATION);
        }

        private void OnVideoFinished(AdsManager.VideoResult result)
        {
            if (result != AdsManager.VideoResult.Finished)
            {
                return;
            }
            MonoSingleton<XPManager>.Instance.GiveXP(m_xp);
            if (m_onAward != null)
            {
                m_onAward();
            }
        }
    }
}
