using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// Base of the game's behaviours: the Unity messages as protected virtual methods, so that
    /// subclasses extend them with base calls.
    /// </summary>
    public class BaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake() {}
        protected virtual void OnEnable() {}
        protected virtual void Start() {}
        protected virtual void Update() {}
        protected virtual void OnDestroy() {}
    }
}
