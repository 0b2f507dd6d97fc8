/*
 * Popup that sends an analytics event when it is created and opens an external download page when
 * its upgrade handler is called.
 */
using Core.Analytics;
using Core.Utils;
using UnityEngine;

namespace UI.Popups
{
  public class PopupForceUpgrade : PopupBase
  {
    public const string PREFAB_NAME = "Prefabs/Popups/ForceUpgradePopup";

    protected override void Awake()
    {
      base.Awake();
      Dispatcher.SendEvent("forced_upgrade_popup",
                           "game_edition_version",
                           "1.3.1.1377");
    }

    //-----------------------------------------------------------------------------

    public void OnUpgradePressed()
    {
      Application.OpenURL("https://downloads.example/index.html");
    }
  }
}
