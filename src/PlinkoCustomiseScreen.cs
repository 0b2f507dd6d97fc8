using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Evrario.Market;
using Core.Utils;
using Core.WebInterface;
using DG.Tweening;
using Newtonsoft.Json;
using ServerObject;
using UI;
using UI.FTUE;
using UI.ScrollView;
using UI.TabPanel;
using UI.UIButtons;
using Components = Core.WebInterface.Components;
using UnityEngine;
using UnityEngine.UI;

public class PlinkoCustomiseScreen : CustomiseScreen
{
    #region Life Cycle

    protected override void Start()
    {
        base.Start();

        // The XP bar is hidden once the base setup is done, since base Start runs first.
        HideXPBar();
    }

    #endregion
}
