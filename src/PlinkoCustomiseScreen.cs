/*
 * Customisation screen that runs the base start-up and then hides the inherited XP bar.
 */
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Evrario.Market;
using Core.Utils;
using Newtonsoft.Json;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PlinkoCustomiseScreen : CustomiseScreen
{
    #region Life Cycle

    protected override void Start()
    {
        base.Start();

        HideXPBar();
    }

    #endregion
}
