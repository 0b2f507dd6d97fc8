using Core.Utils;

namespace UI
{
    /// <summary>
    /// A screen that ScreenManager loads from its prefab and keeps on its stack.
    /// </summary>
    public class Screen : BaseBehaviour
    {
        /// <summary>
        /// What the screen does when the player goes back from it.
        /// </summary>
        public virtual void OnBackPressed()
        {
        }
    }
}
