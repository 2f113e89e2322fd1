/*
 * Base for scrollable list screens that lay out their grid again for each orientation. On each
 * orientation event it sets the background's aspect source, applies that orientation's column
 * count and cell size to the grid, then starts the subclass's ChangeOrientationCoroutine for any
 * animation. It also hides and shows the animated panels through their alpha and plays an exit
 * animation that ends on the map.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class ScrollableUI : BaseUI
{
	[SerializeField]
	private Vector2 cellSizesLandscape;

	[SerializeField]
	private Vector2 cellSizesPortrait;

	[SerializeField]
	private int columnCountLandscape;

	[SerializeField]
	private int columnCountPortrait;

	[SerializeField]
	private UITexture background;

	[SerializeField]
	private UIPanel scrollViewPanel;

	[SerializeField]
	protected UIScrollView scrollView;

	[SerializeField]
	protected TweenPosition scrollViewAnimator;

	[SerializeField]
	protected UIGrid itemsGrid;

	[SerializeField]
	protected TweenPosition[] animatorsList;

	[SerializeField]
	private UIPanel animatorsPanel;

	protected override void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
		base.OnChangeOrientationToLandscape(sender, e);
		SetBackgroundForLandscape();
		// Grid settings are applied and the grid repositioned before the coroutine starts, so the
		// coroutine works on the new layout.
		ChangeGridProperties(columnCountLandscape, cellSizesLandscape);
		StartCoroutine(ChangeOrientationCoroutine());
	}

	protected override void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
		base.OnChangeOrientationToPortrait(sender, e);
		SetBackgroundForPortrait();
		ChangeGridProperties(columnCountPortrait, cellSizesPortrait);
		StartCoroutine(ChangeOrientationCoroutine());
	}

	protected abstract IEnumerator ChangeOrientationCoroutine();

	public void ResetScrollView()
	{
		itemsGrid.Reposition();
		scrollView.ResetPosition();
	}

	private void SetBackgroundForLandscape()
	{
		background.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
	}

	private void SetBackgroundForPortrait()
	{
		background.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
	}

	protected void HideAnimatedElements()
	{
		// Alpha 0 hides both panels without disabling them, so their children keep their state.
		scrollViewPanel.alpha = 0f;
		animatorsPanel.alpha = 0f;
	}

	protected void ShowAnimatedElements()
	{
		scrollViewPanel.alpha = 1f;
		animatorsPanel.alpha = 1f;
	}

	private void ChangeGridProperties(int columnCount, Vector2 cellsSize)
	{
		itemsGrid.maxPerLine = columnCount;
		itemsGrid.cellWidth = cellsSize.x;
		itemsGrid.cellHeight = cellsSize.y;
		itemsGrid.Reposition();
	}

	public void AnimateForExit()
	{
		// The map is shown when the first tween in animatorsList finishes, so the list must not be
		// empty.
		animatorsList[0].SetOnFinished(delegate
		{
			GlobalSceneManager.instance.ShowMap(0);
		});
		Array.ForEach(animatorsList, delegate(TweenPosition f)
		{
			f.PlayReverse();
		});
		scrollViewAnimator.AnimateFromCurrentPosition(new Vector2(0f, -Screen.height * Ratio));
	}
}
