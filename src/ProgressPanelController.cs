/*
 * Shows the level score, a smoothed progress bar and the star markers that are reached as the
 * score crosses the level's grading points. OnEnable loads the thresholds and shows the current
 * score. From Start on, every score added to the level goes through UpdateScore, which sets a
 * target ratio and activates newly reached stars. Update moves the bar toward the target each
 * frame. It also recomputes the score once after each switch between portrait and landscape.
 */
using UnityEngine;
using System.Collections.Generic;
using PFExtensions;

public class ProgressPanelController : MonoBehaviour
{
	[SerializeField]
	protected List<StarContainer> starContainers;

	[SerializeField]
	protected UILabel scoreTextField;

	[SerializeField]
	protected UIWidget progressPanel;

	[SerializeField]
	UISlider progress;
	[SerializeField]
	UISprite progressBar;
	float endProgress;

	protected List<int> scoreLimits = new List<int>();

	/// <summary>
	/// The index of the last activated star. Stars at or below this index are never activated
	/// again.
	/// </summary>
	private int starStep = -1;

	bool inLandscapeModeUpdate;
	bool inPortrainModeUpdate;

	/// <summary>
	/// Fraction factor per second for the bar's Lerp. Each frame the bar closes deltaTime times 2
	/// of the remaining gap.
	/// </summary>
	float smoothSpeed = 2;

	void Awake()
	{

	}
	private bool firstStageDone = false;

	// Use this for initialization
	void Start ()
	{
		LevelScene.levelData.OnAddScore += UpdateScore;
	}

	void OnEnable()
	{
		Initialize ();
		UpdateScore(LevelScene.levelData.score);
	}

	void OnDestroy ()
	{
		LevelScene.levelData.OnAddScore -= UpdateScore;
	}

	void Initialize()
	{
		// Copies the grading points, which ActivateStars walks. The text is reset to 0 here, and
		// the UpdateScore that follows in OnEnable overwrites it.
		scoreLimits = new List<int>(LevelScene.levelData.levelLib.gradingPoints);
		UpdateScoreTextField(0);
	}

	void UpdateScore(int score)
	{
		// With no grading points the bar and stars are skipped and only the text changes.
		if(scoreLimits.Count > 0) {
			UpdateProgressBarMask(score);

			ActivateStars(score);
		}
		UpdateScoreTextField(score);
	}

	void UpdateProgressBarMask(int score)
	{
		// Until the first star has been activated, the target is kept 0.01 below the computed
		// ratio.
		if (!firstStageDone) {
			endProgress = CalculateScoreRatio (score) - 0.01f;
		} else {
			endProgress = CalculateScoreRatio (score);
		}
	}

	void Update()
	{
		// The bar only moves forward. A lower target leaves it where it is.
		if (progress.value < endProgress) {
			progress.value = Mathf.Lerp (progress.value, endProgress, Time.deltaTime * smoothSpeed);
		}

		// Each flag blocks repeats within one orientation. On the first frame one of the flags is
		// still false, so the score is recomputed once.
		if((Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)) {
			if(inPortrainModeUpdate == false) {
				UpdateScore(LevelScene.levelData.score);

				inPortrainModeUpdate = true;
				inLandscapeModeUpdate = false;
			}
		} else {
			if(inLandscapeModeUpdate == false) {
				UpdateScore(LevelScene.levelData.score);

				inLandscapeModeUpdate = true;
				inPortrainModeUpdate = false;
			}
		}
	}

	void UpdateScoreTextField(int score)
	{
		scoreTextField.text = score.ToString();
	}

	void ActivateStars(int score)
	{
		int i = 0;
		foreach (int scoreLimit in scoreLimits)
		{
			// Example with limits 100, 200, 400, starStep -1 and a score of 250: stars 0 and 1
			// activate and starStep becomes 1. A later score of 420 activates only star 2.
			if (scoreLimit <= score && i > starStep)
			{
				starContainers[i].Activate();
				starStep = i;
				if (!firstStageDone)
				{
					firstStageDone = true;
				}
			}
			++i;
		}
	}

	/// <summary>
	/// Each grading segment fills one third of the bar. With points 100, 200 and 400, scores of 50,
	/// 150 and 300 give 0.167, 0.5 and 0.833. A score of 200 or more reads index 2, so three points
	/// are needed. The result then passes through ToLimited with 0 and 1.
	/// </summary>
	float CalculateScoreRatio(int score) {
		float result = 0; // value is from 0 to 1

		if (score < LevelScene.levelData.levelLib.gradingPoints[0]) {   
			result = ((float)score / ((float)LevelScene.levelData.levelLib.gradingPoints[0] * 3));
		} else if (score < LevelScene.levelData.levelLib.gradingPoints[1]) {
			float leftBorderValue = 1f / 3;
			float scoreDelta = score - LevelScene.levelData.levelLib.gradingPoints[0];
			float scoreRestriction = LevelScene.levelData.levelLib.gradingPoints[1] - LevelScene.levelData.levelLib.gradingPoints[0];
			float onestarDelta = 1f / 3;
			result = leftBorderValue + (scoreDelta / scoreRestriction * onestarDelta);
		} else {
			float leftBorderValue = 2f / 3;
			float scoreDelta = score - LevelScene.levelData.levelLib.gradingPoints[1];
			float scoreRestriction = LevelScene.levelData.levelLib.gradingPoints[2] - LevelScene.levelData.levelLib.gradingPoints[1];
			float onestarDelta = 1f / 3;
			result = leftBorderValue + (scoreDelta / scoreRestriction * onestarDelta);
		}
		
		return result.ToLimited(0f, 1f);
	}

	public void OnProgressChange() {
		// Above 0.9, the right side of the bar sprite switches to Sliced.
		if (progress.value > 0.9f) {
			progressBar.rightType = UISprite.AdvancedType.Sliced;
		}
	}

}
