/*
 * Gives animation clips hooks that play a sound on the master channel at full volume or fire a
 * haptic of a chosen strength.
 */
using UnityEngine;

using Core.Audio;

namespace Core.Utils {
    /// <summary>
    /// There is a very specific name for these functions, do not use them without consulting documentation
    /// </summary>
    public class AnimAudio : MonoBehaviour {

        /// <summary>
        /// Nothing here calls these private methods; Unity animation events invoke MonoBehaviour
        /// methods by name, so renaming either one breaks clips that reference it.
        /// </summary>
        void AnimEventPlaySound( string sound ) {
            MonoSingleton<AudioManager>.Instance.PlayOneShot( sound, AudioManager.CHANNEL_MASTER, 1f );
        }

        /// <summary>
        /// Enum values without a case fall through and trigger nothing.
        /// </summary>
        void AnimEventHaptic( HapticFeedbackManager.Type type ) {
            switch( type ) {
                case HapticFeedbackManager.Type.SELECTION:
                    HapticFeedbackManager.SELECTION_HAPTIC.Trigger( false );
                    break;
                case HapticFeedbackManager.Type.LIGHT_IMPACT:
                    HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger( false );
                    break;
                case HapticFeedbackManager.Type.MEDIUM_IMPACT:
                    HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger( false );
                    break;
                case HapticFeedbackManager.Type.HEAVY_IMPACT:
                    HapticFeedbackManager.HEAVY_IMPACT_HAPTIC.Trigger( false );
                    break;
            }
        }
    }
}
