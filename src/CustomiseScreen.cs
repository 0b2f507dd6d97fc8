/*
 * Builds a vertically scrolling customise screen with one category prefab for each customise
 * setting. Start sums the row heights to size the grid container and then scrolls to the top.
 * Equipping an item refreshes every category and marks the session as changed. A back press plays
 * a sound, sends an event if anything changed, then plays the exit animation, whose completion
 * pops the screen and runs the callback given to Config. The event subscriptions made in Start are
 * removed in OnDestroy.
 */
using System.Collections.Generic;
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Evrario;
using Evrario.Market;
using EvrarioObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class CustomiseScreen : XPBarScreen
{
    /// Fields

    [SerializeField]               
    private GameObject                
                               m_catagoryGO;                //Cells start as prefab

    [SerializeField]               
    private GridLayoutGroup                    
                               m_horzontalScrollTransform;  //Holds the instantiated catagories (sets size of scrollview)

    [SerializeField]               
    private ScrollRect         m_scrollview;                //The scroll view that we use to display our catagory cells

    [SerializeField]               
    private float              m_scrollviewOffset;
             
    private List<Category>     m_catagoryCells;

    private System.Action                
                               m_closeCallback;

    private bool                               
                               m_hasUserChangedItems = false;

    /// Mono

    protected override void Start()
    {
        base.Start();

        HideXPBar(true);

        // These handlers are removed again in OnDestroy, so a destroyed screen stops receiving
        // item and back-button events.
        UIEvents.ItemEquipped                  += ItemEquipped;
        GeneralEvents.SystemBackPressed        += OnBackButtonPressed;
        //Base references
        m_catagoryCells      = new List<Category>();

        //References & local variables
        GameSettings.XPSystemSettings xpSystemSettings  = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;
        float            heightTotal       = 0f;

        //Populate screen
        if(xpSystemSettings.customiseSettings != null)
        {
            // Each setting adds one row of cell height plus vertical spacing; three categories
            // with height 200 and spacing 20 give 660.
            for(int i = 0; i < xpSystemSettings.customiseSettings.Length; i++)
            {
                //Get the next customise key-value pair from the local cache.
                List<InventoryItem> items   = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemsByCategory(xpSystemSettings.customiseSettings[i].customiseCategories);
                string              title   = TextManager.Get(xpSystemSettings.customiseSettings[i].customiseCategoriesLocalisationName);

                //Spawn category objects
                SpawnCatagory(items, title);
                heightTotal += (m_horzontalScrollTransform.cellSize.y + m_horzontalScrollTransform.spacing.y);
            }

            // Continuing the example, 660 - 20 = 640, because n rows have only n - 1 gaps between
            // them.
            heightTotal -= m_horzontalScrollTransform.spacing.y; //We are off by one spacing number, we can fix by just removing spacing once
        }
        else
        {
            Core.Debugging.Debugger.Log("xpSystemSettings.customiseSettings is null.");           
        }

        // Width is passed as 0, and ResizeRectTransform adds m_scrollviewOffset to the height, so
        // a null settings array yields a height of just the offset.
        ResizeRectTransform(0f, heightTotal);
        ResetScrollView();       
    }

    void ItemEquipped()
    {
        //Enable tag to be sent when exiting 
        m_hasUserChangedItems = true;
        // Every spawned category is refreshed so that all of them reflect the newly equipped item.
        RefreshCategoryList();

        MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_ITEM_EQUIPPED);
    }

    /// <summary>
    /// The callback may be left unset, because OnExitAnimFinished checks it for null before calling
    /// it.
    /// </summary>
    public void Config(System.Action closeCalback)
    {
        m_closeCallback = closeCalback;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        UIEvents.ItemEquipped                  -= ItemEquipped;
        GeneralEvents.SystemBackPressed        -= OnBackButtonPressed;
    }

    //Creates a catagory containing a number of inventory items
    private void SpawnCatagory(List<InventoryItem> items, string title)
    {
        // Parenting under the grid lets the GridLayoutGroup place each category, and the category
        // also receives the shared scroll view.
        GameObject  newCatagoryRoot = Instantiate(m_catagoryGO, m_horzontalScrollTransform.transform);
        Category    category        = newCatagoryRoot.GetComponent<Category>();
  
        category.Config(items, title, m_scrollview);
        m_catagoryCells.Add(category);
    }

    void ResizeRectTransform(float x, float y)
    {
        RectTransform rect   = m_horzontalScrollTransform.GetComponent<RectTransform> ();

        //Set the new scroll rect size to the tank table view
        float newSizeY = y + m_scrollviewOffset;

        // With the earlier example and an offset of 100, the container becomes 740 units tall.
        rect.sizeDelta = new Vector2 (x, newSizeY);
    }

    void RefreshCategoryList()
    {
        for(int i = 0; i < m_catagoryCells.Count; i++)
        {
            m_catagoryCells[i].Refresh();
        }
    }

    void ResetScrollView()
    {
           // In a ScrollRect, a normalized vertical position of 1 is the top of the content and 0
           // is the bottom.
           m_scrollview.verticalNormalizedPosition = 1f;
    }

    /// Callbacks

    private void OnExitAnimFinished()
    {
        // The close callback runs only after PopScreen has been called.
        MonoSingleton<ScreenManager>.Instance.PopScreen();
        if (m_closeCallback != null)
        {
            m_closeCallback();
        }
    }

    public void OnBackButtonPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_BACK);

        // The flag is never cleared, so the event goes out if ItemEquipped fired at least once
        // while this screen existed.
        if (m_hasUserChangedItems)
        {
            Dispatcher.SendEvent("costmetics_changed");
        }
        // Closing waits for OnExitAnimFinished, which the animator calls when the exit animation
        // ends.
        m_uiAnimator.PlayAnimation(ANIM_CUSTOMISESCREENEXIT, OnExitAnimFinished);
    }

    /// Constants

    const string ANIM_CUSTOMISESCREENENTRY = "CustomiseScreenEntry";
    const string ANIM_CUSTOMISESCREENEXIT  = "CustomiseScreenExit";
    const string AUDIO_BACK                = "AUDIO_XP_AUDIO_BACK";
    const string AUDIO_ITEM_EQUIPPED       = "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";
}
