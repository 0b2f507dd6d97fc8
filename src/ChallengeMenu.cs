using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using Evrario;
using Evrario.Market;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMenu : XPBarScreen
{
	[SerializeField]
	private GameObject m_LevelSelectPrefab;

	public ScrollRect m_scrollView;
	public GridLayoutGroup m_grid;
	private List<LevelSelectCell> m_cells;
	private const int MIN_LEVEL_FOR_SCROLL = 10;
	public float m_centreOffsetValue = 0.2f;

	protected override void Awake()
	{
		base.Awake();
		m_cells = new List<LevelSelectCell>();
		// Cells are built in Awake so the grid exists before Start and before the scroll position
		// is set.
		PopulateLevelCells();
	}

	protected override void Start()
	{
		base.Start();
		m_XPBarGO.ShowToolTip();
		// Unsubscribed in OnDestroy so a destroyed menu never receives the back event.
		GeneralEvents.SystemBackPressed += AndroidBackButtonPressed;

		// The menu music is started only if channel 1 is idle, so coming back from another screen
		// doesn't restart it.
		if (!MonoSingleton<AudioManager>.Instance.GetChannel((int)CHANNELS.MUSIC).GetAudioSource().isPlaying)
		{
			MonoSingleton<AudioManager>.Instance.Play(AudioClips.BALL_BLAST_MENU_BG, (int)CHANNELS.MUSIC, 0UL, true, true, null, null);
		}
	}

	private void AndroidBackButtonPressed()
	{
		OnBackPressed();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		GeneralEvents.SystemBackPressed -= AndroidBackButtonPressed;
	}

	public override void OnBackPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK, AudioManager.CHANNEL_MASTER, 1.0f);
		PlinkoScreenManager.ReplaceScreen(PlinkoScreenManager.Screen.HOME_SCREEN, false);
	}
	
	private void PopulateLevelCells()
	{
		int currentSaveLevel = MonoSingleton<SaveHelpers>.Instance.HighestChallengeLevel();
		float totalHeight = 0;
		List<PlinkoServerObject.Level> allLevels = MonoSingleton<LevelManager>.Instance.GetLevels();

		for (int c = 0; c < allLevels.Count; c++)
		{
			PlinkoServerObject.Level lvl = allLevels[c];

			GameObject selectCell = Instantiate(m_LevelSelectPrefab);

			selectCell.transform.SetParent(m_grid.transform, false);

			LevelSelectCell selectCellScript = selectCell.GetComponent<LevelSelectCell>();
			
			// The cell gets its index and the highest saved level so it can decide on its own
			// whether it is unlocked.
			selectCellScript.Init(lvl, c, currentSaveLevel, LevelSelected);
			// Height is summed per row begun, so 3 cells of 100 plus 10 spacing in 2 columns give
			// 2 rows, 220, and the last row's gap is taken off below.
			if (c % m_grid.constraintCount == 0)
			{
				totalHeight += m_grid.cellSize.y + m_grid.spacing.y;
			}
			m_cells.Add(selectCellScript);
		}

		// Width is whole columns plus the gaps between them, so 3 columns of 100 with 10 spacing
		// gives 320.
		float width = m_grid.cellSize.x * m_grid.constraintCount + (m_grid.spacing.x * (m_grid.constraintCount - 1));
		float height = totalHeight - m_grid.spacing.y;
		RectTransform rt = m_grid.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(width, height);

		// This runs after sizeDelta is set so the normalized position applies to the final content
		// height.
		SnapToUnlockLevel();
	}

	private void ResetScrollToBeginning()
	{
		m_scrollView.verticalNormalizedPosition = 1.0f;
	}

	private void SnapToUnlockLevel()
	{
		int currentSaveLevel = MonoSingleton<SaveHelpers>.Instance.HighestChallengeLevel();
		// The clamp keeps the index inside the list when the saved level passes the last cell; an
		// empty list still makes the lookup fail.
		currentSaveLevel = Mathf.Clamp(currentSaveLevel, 0, m_cells.Count - 1);
		LevelSelectCell cell = m_cells[currentSaveLevel];

		if (cell != null)
		{
			//if the currentSaveLevel is not above MIN_LEVEL_FOR_SCROLL the player would appear to scroll down the page when loading the Challenge menu.
			//So we want to set the view to the top of the scroll.
			if (currentSaveLevel <= MIN_LEVEL_FOR_SCROLL)
			{
				m_scrollView.verticalNormalizedPosition = 1.0f;
			}
			else
			{
				RectTransform rt = cell.GetComponent<RectTransform>();
				// With an offset value of 0.2 and 40 cells, index 20 gives 20 * 0.005 = 0.1, so
				// the view is placed at 0.9.
				float offsetValue = rt.transform.GetSiblingIndex() * (m_centreOffsetValue / m_cells.Count);
				//A normalized postion of 0 is at the bottom of the grid. We want to be at the top so we start at 1.0f
				//Then we take off the offset of the cells. The larger the index the more for us to take off.
				//In the end we go from 1.0 f(top) - offset then take the abs value so we only get positive results.
				m_scrollView.verticalNormalizedPosition = Mathf.Abs(1.0f - offsetValue);
			}
		}
	}

	public void LevelSelected(int levelIndex)
	{
		// Channel 1 holds the menu music, which is stopped before the level loads.
		MonoSingleton<AudioManager>.Instance.Stop((int)CHANNELS.MUSIC);
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_MASTER, 1.0f);

		PlinkoServerObject.Level lvl = MonoSingleton<LevelManager>.Instance.GetLevelFromIndex(levelIndex);
		// The current level is set even when the lookup gives null; only the load is skipped.
		MonoSingleton<LevelManager>.Instance.SetCurrentLevel(levelIndex);

		if (lvl != null)
		{
			MonoSingleton<GameManager>.Instance.LoadChallengeLevel(lvl);
		}
	}
}
