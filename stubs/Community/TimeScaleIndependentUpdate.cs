// Stand-in for the community script TimeScaleIndependentUpdate: gives its subclasses a delta
// time that ignores Time.timeScale, so they animate while the game is paused.
using UnityEngine;

public class TimeScaleIndependentUpdate : MonoBehaviour
{
    public float deltaTime { get; private set; }

    protected virtual void Update() => deltaTime = Time.unscaledDeltaTime;
}
