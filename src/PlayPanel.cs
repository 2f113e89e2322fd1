using System;
using System.Collections;
using System.Collections.Generic;
using PFExtensions;
using UnityEngine;

/// <summary>
/// The board of the level scene: builds the cell and gem views from the level data, takes swaps of
/// neighbouring gems from touches, removes the lines they make, lets gems fall and new ones come in,
/// counts the turns and ends the level with the win, extra-moves or fail window.
/// </summary>
public class PlayPanel : MonoBehaviour
{
	public const float CELL_WIDTH = 64f;
	public const float CELL_HEIGHT = 64f;

	/// <summary>
	/// Score of one gem of a match, times its MatchType's coefficient.
	/// </summary>
	const int GEM_SCORE = 20;

	/// <summary>
	/// Seconds without a move before a hint is shown.
	/// </summary>
	const float HINT_DELAY = 5f;

	/// <summary>
	/// Seconds the removed gems take to blow before the others fall.
	/// </summary>
	const float BLOW_TIME = 0.2f;

	public static PlayPanel instance
	{
		get;
		private set;
	}

	public static Dictionary<GemData, GemView> gemViews = new Dictionary<GemData, GemView>();

	/// <summary>
	/// While set, the clock of a time level does not run.
	/// </summary>
	public static bool isFreezeTime;

	/// <summary>
	/// Time.realtimeSinceStartup when the level started.
	/// </summary>
	public static float levelTimeStart;

	/// <summary>
	/// Matches made by the player's swaps, and all matches with the cascades, for the level log.
	/// </summary>
	public static Match3 match3Self;
	public static Match3 match3All;

	/// <summary>
	/// Hints are shown only while this is set.
	/// </summary>
	public static bool canShowAvailableTurn;

	public Action onHitCell;

	public Action onWhipChooseCell;

	/// <summary>
	/// False once play goes on with moves or time bought after running out.
	/// </summary>
	public bool isPrimaryPlayLoop;

	[SerializeField] private Transform backLayer;
	[SerializeField] private Transform gemLayer;
	[SerializeField] private Transform frontLayer;
	[SerializeField] private Transform highFrontLayer;
	[SerializeField] private GameObject cellPrefab;
	[SerializeField] private GameObject gemPrefab;
	[SerializeField] private GameObject scorePopupPrefab;

	public LevelData level { get; private set; }

	/// <summary>
	/// Paused until the prestart window closes; no touch is taken while paused or while a move plays.
	/// </summary>
	private bool paused = true;
	private bool busy;
	private CellData selected;
	private float lastMoveTime;
	private int moving;
	private LevelDataSaver levelSave;

	void Awake()
	{
		instance = this;
		level = LevelScene.levelData;
		gemViews.Clear();
		match3Self = new Match3();
		match3All = new Match3();
		canShowAvailableTurn = true;
		isFreezeTime = false;
		isPrimaryPlayLoop = true;
		GemFallProcessor.InitFallParameters(2f, 24f, 8f);
	}

	void Start()
	{
		BuildBoard();
		levelTimeStart = Time.realtimeSinceStartup;
		lastMoveTime = Time.time;
		WindowsManager.instance.ShowPrestartLevel(level);
	}

	void Update()
	{
		if (paused || busy || LevelScene.playDone)
			return;
		// A time level ends when its clock runs out, between moves.
		if (!level.levelLib.restriction.isTurnType && level.CheckOutOfMoves(PFExtension.GetTimestamp()))
		{
			CheckEnd();
			return;
		}
		if (canShowAvailableTurn && Time.time - lastMoveTime > HINT_DELAY)
			ShowHint();
		if (Input.touchCount > 0)
			OnTouch(Input.GetTouch(0));
	}

	public void Pause()
	{
		paused = true;
		level.StopTimer();
	}

	/// <summary>
	/// Does nothing once the level is over or while it is out of moves.
	/// </summary>
	public void Resume()
	{
		if (LevelScene.playDone || !level.TestPlayerCanMakeMoves(PFExtension.GetTimestamp()))
			return;
		paused = false;
		level.StartTimer();
	}

	/// <summary>
	/// Play goes on after the end of the level was put off by bought moves or time.
	/// </summary>
	public void ResumeGame()
	{
		LevelScene.playDone = false;
		lastMoveTime = Time.time;
	}

	/// <summary>
	/// Loads the same level again, with no start boosts.
	/// </summary>
	public void Replay()
	{
		GlobalSceneManager.instance.ShowLevel(level.levelLib, new List<int>());
	}

	/// <summary>
	/// Keeps the level as it stands now.
	/// </summary>
	public void SaveLevelState()
	{
		levelSave = level.CreateSave();
	}

	private void BuildBoard()
	{
		CellListData cells = level.cells;
		// Centred across, a little below the middle to leave the HUD room.
		transform.localPosition = new Vector3(-(cells.colCount - 1) * CELL_WIDTH * 0.5f, (cells.rowCount - 1) * CELL_HEIGHT * 0.5f - 40f);
		foreach (CellData cell in cells.list)
		{
			if (!cell.enabled)
				continue;
			GameObject cellObject = (GameObject)Instantiate(cellPrefab);
			cellObject.name = "cell_" + cell.row + "_" + cell.col;
			cellObject.GetComponent<CellView>().Load(cell, backLayer, frontLayer, highFrontLayer);
			cellObject.transform.localPosition = CellPosition(cell);
		}
		foreach (GemData gem in level.gems.list)
			AddGemView(gem, CellPosition(gem.cell));
	}

	private static Vector3 CellPosition(CellData cell)
	{
		return new Vector3(cell.col * CELL_WIDTH, -cell.row * CELL_HEIGHT);
	}

	private void AddGemView(GemData gem, Vector3 position)
	{
		GemView view = ((GameObject)Instantiate(gemPrefab)).GetComponent<GemView>();
		view.transform.parent = gemLayer;
		view.transform.localPosition = position;
		view.Load(gem);
		gemViews[gem] = view;
	}

	/// <summary>
	/// The cell under a point of the screen, or null.
	/// </summary>
	private CellData CellAt(Vector2 point)
	{
		float ratio = GlobalSceneManager.instance.ratio;
		Vector3 local = transform.InverseTransformPoint(new Vector3((point.x - Screen.width * 0.5f) * ratio, (point.y - Screen.height * 0.5f) * ratio));
		int row = (int)Math.Round(-local.y / CELL_HEIGHT);
		int col = (int)Math.Round(local.x / CELL_WIDTH);
		if (row < 0 || col < 0 || row >= level.cells.rowCount || col >= level.cells.colCount)
			return null;
		CellData cell = level.cells.matrix[row][col];
		return cell.enabled ? cell : null;
	}

	/// <summary>
	/// A touch picks a gem; a second touch on a neighbour, or a drag onto one, swaps the two.
	/// </summary>
	private void OnTouch(Touch touch)
	{
		CellData cell = CellAt(touch.position);
		if (cell == null)
			return;
		if (touch.phase == TouchPhase.Began)
		{
			if (selected != null && IsNeighbour(selected, cell))
				TrySwap(selected, cell);
			else
				Select(cell);
		}
		else if (touch.phase == TouchPhase.Moved && selected != null && IsNeighbour(selected, cell))
		{
			TrySwap(selected, cell);
		}
	}

	private static bool IsNeighbour(CellData cell, CellData other)
	{
		return cell.GetAdjacentCell(other.row - cell.row, other.col - cell.col) == other;
	}

	private void Select(CellData cell)
	{
		if (selected != null && selected.gem != null)
			gemViews[selected.gem].ShowSelection(false);
		selected = cell.TestAllowsSwapOutGem() ? cell : null;
		if (selected != null)
			gemViews[cell.gem].ShowSelection(true);
	}

	/// <summary>
	/// While a tutorial step names its cells, only a swap of two of them is taken.
	/// </summary>
	private void TrySwap(CellData cell, CellData other)
	{
		gemViews[cell.gem].ShowSelection(false);
		selected = null;
		List<Vector2> availableCells = TutorialController.instance.availableCells;
		if (!other.TestAllowsSwapOutGem() || !cell.TestAllowsSwapOutGem())
			return;
		if (availableCells.Count > 0 && (!availableCells.Contains(new Vector2(cell.row, cell.col)) || !availableCells.Contains(new Vector2(other.row, other.col))))
			return;
		lastMoveTime = Time.time;
		StartCoroutine(PlaySwap(cell.gem, other.gem));
	}

	/// <summary>
	/// A swap that makes no line is swapped back and costs nothing; one that does costs a turn and
	/// plays until the board is still.
	/// </summary>
	private IEnumerator PlaySwap(GemData gem, GemData other)
	{
		busy = true;
		level.gems.Swap(gem, other);
		yield return MoveViews(new List<GemData>() { gem, other });
		if (FindMatches().Count == 0)
		{
			level.gems.Swap(gem, other);
			yield return MoveViews(new List<GemData>() { gem, other });
			busy = false;
			yield break;
		}
		level.turnsCount++;
		if (level.levelLib.restriction.isTurnType)
			level.DecrementTurnCount();
		level.IncrementAppearInterval();
		yield return ResolveBoard();
		busy = false;
		lastMoveTime = Time.time;
		if (onHitCell != null)
			onHitCell();
		CheckEnd();
	}

	/// <summary>
	/// Moves the views of the gems to their cells.
	/// </summary>
	private IEnumerator MoveViews(List<GemData> gems)
	{
		foreach (GemData gem in gems)
		{
			GemView view = gemViews[gem];
			Vector3 delta = CellPosition(gem.cell) - view.transform.localPosition;
			moving++;
			view.AnimatePosition((int)delta.x, -(int)delta.y, false, 0, () => moving--);
		}
		while (moving > 0)
			yield return null;
	}

	/// <summary>
	/// Removes lines, lets gems fall and fills in until nothing matches; a board left with no move is
	/// shuffled.
	/// </summary>
	private IEnumerator ResolveBoard()
	{
		Match3 self = match3Self;
		while (true)
		{
			List<List<GemData>> matches;
			while ((matches = FindMatches()).Count > 0)
			{
				RemoveMatches(matches, self);
				self = null;
				yield return new WaitForSeconds(BLOW_TIME);
				yield return Fall();
			}
			if (level.gems.CheckHasMoves())
				break;
			bool shuffled = false;
			level.gems.StuporShuffle(found => shuffled = found);
			yield return MoveViews(new List<GemData>(gemViews.Keys));
			if (!shuffled)
				break;
		}
	}

	/// <summary>
	/// Each line of three or more coloured gems of one colour, with the lines it crosses, as one
	/// group.
	/// </summary>
	private List<List<GemData>> FindMatches()
	{
		HashSet<GemData> matched = new HashSet<GemData>();
		foreach (GemData gem in level.gems.list)
		{
			if (GetMatchType(gem) != null)
				matched.Add(gem);
		}
		List<List<GemData>> groups = new List<List<GemData>>();
		while (matched.Count > 0)
		{
			List<GemData> group = new List<GemData>();
			Stack<GemData> open = new Stack<GemData>();
			foreach (GemData first in matched)
			{
				open.Push(first);
				break;
			}
			while (open.Count > 0)
			{
				GemData gem = open.Pop();
				if (!matched.Remove(gem))
					continue;
				group.Add(gem);
				foreach (CellData next in new CellData[] { gem.cell.topCell, gem.cell.bottomCell, gem.cell.leftCell, gem.cell.rightCell })
				{
					if (next != null && next.gem != null && matched.Contains(next.gem) && next.gem.color == gem.color)
						open.Push(next.gem);
				}
			}
			groups.Add(group);
		}
		return groups;
	}

	/// <summary>
	/// The match the gem is part of, or null: MatchType reads how many gems of its colour line up
	/// with it across and down.
	/// </summary>
	private static MatchType GetMatchType(GemData gem)
	{
		if (!gem.libItem.isColored || gem.color == null)
			return null;
		int hor = CountSameColor(gem, 0, -1) + CountSameColor(gem, 0, 1);
		int ver = CountSameColor(gem, -1, 0) + CountSameColor(gem, 1, 0);
		return MatchType.GetByMatchCounts(hor, ver);
	}

	private static int CountSameColor(GemData gem, int rowDelta, int colDelta)
	{
		int count = 0;
		for (CellData cell = gem.cell.GetAdjacentCell(rowDelta, colDelta); cell != null && cell.gem != null && cell.gem.libItem.isColored && cell.gem.color == gem.color; cell = cell.GetAdjacentCell(rowDelta, colDelta))
			count++;
		return count;
	}

	/// <summary>
	/// Each group scores its gem count times GEM_SCORE times the coefficient of its largest match;
	/// its gems count towards the colour goal and are blown off the board.
	/// </summary>
	private void RemoveMatches(List<List<GemData>> matches, Match3 self)
	{
		foreach (List<GemData> group in matches)
		{
			MatchType type = null;
			Vector3 center = Vector3.zero;
			foreach (GemData gem in group)
			{
				MatchType gemType = GetMatchType(gem);
				if (type == null || gemType.scoreCoef > type.scoreCoef)
					type = gemType;
				center += CellPosition(gem.cell) / group.Count;
			}
			int score = (int)(group.Count * GEM_SCORE * type.scoreCoef);
			level.AddScore(score);
			ShowScore(score, center);
			match3All.match3++;
			if (self != null)
				self.match3++;
			foreach (GemData gem in group)
				RemoveGem(gem);
		}
	}

	private void RemoveGem(GemData gem)
	{
		level.IncrementColorCollection(gem.color);
		GemView view = gemViews[gem];
		gemViews.Remove(gem);
		view.BlowAndSelfRemove(null);
		Destroy(view.gameObject);
		gem.cell.gem = null;
		level.gems.RemoveGem(gem);
		gem.Cleanup();
	}

	private void ShowScore(int score, Vector3 position)
	{
		ScorePopup popup = ((GameObject)Instantiate(scorePopupPrefab)).GetComponent<ScorePopup>();
		popup.transform.parent = highFrontLayer;
		popup.Load(score);
		popup.SetPosition(position);
	}

	/// <summary>
	/// Gems drop straight down into the empty cells below them, through cells that are off the
	/// board; an empty generator cell takes a new gem from LevelData.GenerateNewGem, which comes in
	/// from above. Each gem then falls once to where it ends up.
	/// </summary>
	private IEnumerator Fall()
	{
		CellListData cells = level.cells;
		List<GemData> fallen = new List<GemData>();
		Dictionary<CellData, int> generated = new Dictionary<CellData, int>();
		bool changed = true;
		while (changed)
		{
			changed = false;
			for (int row = cells.rowCount - 1; row >= 0; row--)
			{
				foreach (CellData cell in cells.matrix[row])
				{
					if (!cell.enabled || cell.gem != null || !cell.IsAllowsVerticalFallIn())
						continue;
					CellData source = FindFallSource(cell);
					GemData gem;
					if (source != null)
					{
						gem = source.gem;
						source.gem = null;
					}
					else if (cell.hasGenerator)
					{
						gem = level.GenerateNewGem();
						level.gems.AddGem(gem);
						generated[cell] = (generated.ContainsKey(cell) ? generated[cell] : 0) + 1;
						AddGemView(gem, CellPosition(cell) + new Vector3(0, CELL_HEIGHT * generated[cell]));
					}
					else
						continue;
					gem.cell = cell;
					cell.gem = gem;
					if (!fallen.Contains(gem))
						fallen.Add(gem);
					changed = true;
				}
			}
		}
		foreach (GemData gem in fallen)
		{
			GemView view = gemViews[gem];
			moving++;
			new GemFallProcessor(gem, view, (int)CellPosition(gem.cell).x, gem.cell.row * (int)CELL_HEIGHT, 0, delegate
			{
				// The fall stops on the frame it reaches the cell or passes it; the gem is put on it.
				view.transform.localPosition = CellPosition(gem.cell);
				view.AnimateBounce(new GemBounceProcessor(view, gem.fallSpeed));
				moving--;
			}, (LevelScene)GlobalSceneManager.instance.currentScene).Start();
		}
		while (moving > 0)
			yield return null;
	}

	/// <summary>
	/// The nearest cell above whose gem can drop into this one, or null when something holds it.
	/// </summary>
	private static CellData FindFallSource(CellData cell)
	{
		for (CellData above = cell.topCell; above != null; above = above.topCell)
		{
			if (!above.enabled)
				continue;
			if (above.gem != null)
				return above.IsAllowsVerticalFallOut() ? above : null;
			if (!above.IsAllowsVerticalFallIn() || !above.IsAllowsVerticalFallOut())
				return null;
		}
		return null;
	}

	private void ShowHint()
	{
		lastMoveTime = Time.time;
		List<GemData> turn = level.gems.GetRandomTurnVariant();
		if (turn == null)
			return;
		foreach (GemData gem in turn)
			gemViews[gem].ShowHint();
	}

	/// <summary>
	/// After a move: the win, or the end of the turns or time.
	/// </summary>
	private void CheckEnd()
	{
		int stamp = PFExtension.GetTimestamp();
		if (level.TestVictory(stamp))
			Win();
		else if (level.CheckOutOfMoves(stamp))
			OutOfMoves();
	}

	/// <summary>
	/// Saves the score and stars, which unlocks the next level, and opens the win window.
	/// </summary>
	private void Win()
	{
		LevelScene.playDone = true;
		Pause();
		LevelLibItem levelLib = level.levelLib;
		LevelScene.IsItFirstWinForCurrentLevel = UserData.instance.levelStatistics.GetStatistics(levelLib.id) == null;
		UserData.instance.levelStatistics.AddCompletionResult(levelLib, level.score);
		UserData.instance.Save();
		WindowsManager.instance.ShowLevelWin(level, LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, levelLib.dotID + 1));
	}

	/// <summary>
	/// Offers the level's boost after losing (more moves or time), else the level is lost.
	/// </summary>
	private void OutOfMoves()
	{
		Pause();
		List<int> boosts = level.levelLib.boostAfterLosing;
		if (boosts.Count > 0)
			WindowsManager.instance.ShowAdditionalMoves(level, BoostLibrary.instance.GetItem(boosts[0]));
		else
			WindowsManager.instance.ShowLevelFail(level);
	}
}
