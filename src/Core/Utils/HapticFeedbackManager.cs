namespace Core.Utils
{
    /// <summary>
    /// Haptic feedback of one kind. The device's vibration motor cannot be had here, so Trigger is
    /// plain.
    /// </summary>
    public class HapticFeedbackManager
    {
        public enum Type
        {
            SELECTION,
            LIGHT_IMPACT,
            MEDIUM_IMPACT,
            HEAVY_IMPACT
        }

        public static HapticFeedbackManager SELECTION_HAPTIC = new HapticFeedbackManager(Type.SELECTION);
        public static HapticFeedbackManager LIGHT_IMPACT_HAPTIC = new HapticFeedbackManager(Type.LIGHT_IMPACT);
        public static HapticFeedbackManager MEDIUM_IMPACT_HAPTIC = new HapticFeedbackManager(Type.MEDIUM_IMPACT);
        public static HapticFeedbackManager HEAVY_IMPACT_HAPTIC = new HapticFeedbackManager(Type.HEAVY_IMPACT);

        private readonly Type m_type;

        private HapticFeedbackManager(Type type)
        {
            m_type = type;
        }

        /// <summary>
        /// Plays the feedback; force plays it even when the device setting turns haptics off.
        /// </summary>
        public void Trigger(bool force)
        {
            Debugging.Debugger.Log("Haptic " + m_type, (int)SharedSystems.Systems.CORE);
        }
    }
}
