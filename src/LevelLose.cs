/*
 * Shows the level reached after a loss and restarts that level through GameManager when retry is
 * pressed.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class LevelLose : MonoBehaviour
{
    [SerializeField]
    private Text m_levelText;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Initialise(Level level)
    {
        // The level's string form is appended to the fixed prefix.
        m_levelText.text = "LEVEL " + level;
    }

    public void OnLevelRetryPressed()
    {
        MonoSingleton<GameManager>.Instance.RestartLevel();
    }
}
