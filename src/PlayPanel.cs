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
	[SerializeField] private GameObject whipBtn;
	[SerializeField] private GameObject freezeBtn;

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
	private Dictionary<CellData, CellView> cellViews = new Dictionary<CellData, CellView>();
	/// <summary>
	/// The two gems of the swap in play: a line of four or five makes its special of one of them.
	/// </summary>
	private List<GemData> swapped = new List<GemData>();
	/// <summary>
	/// Set by the whip button: the next touched cell is hit.
	/// </summary>
	private bool whipMode;
	/// <summary>
	/// Set when quicksand was cleared in the turn in play.
	/// </summary>
	private bool quicksandCleared;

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
		UIEventListener.Get(whipBtn).onClick += OnWhipClick;
		UIEventListener.Get(freezeBtn).onClick += OnFreezeClick;
		WindowsManager.instance.ShowPrestartLevel(level, () => TutorialController.instance.CheckNeedTutorial(level.levelLib.dotID));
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
			cellViews[cell] = cellObject.GetComponent<CellView>();
			cellViews[cell].Load(cell, backLayer, frontLayer, highFrontLayer);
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
		if (touch.phase == TouchPhase.Began && whipMode)
		{
			StartCoroutine(PlayWhip(cell));
		}
		else if (touch.phase == TouchPhase.Began)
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
	/// A swap that makes no line, and is no combo of specials, is swapped back and costs nothing; one
	/// that does costs a turn and plays until the board is still. Timer bombs then count down.
	/// </summary>
	private IEnumerator PlaySwap(GemData gem, GemData other)
	{
		busy = true;
		level.gems.Swap(gem, other);
		yield return MoveViews(new List<GemData>() { gem, other });
		bool combo = GemLibrary.instance.TestItemsCanMakeComboSwap(gem.libItem, other.libItem);
		if (!combo && FindMatches().Count == 0)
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
		swapped = new List<GemData>() { gem, other };
		quicksandCleared = false;
		if (combo)
			yield return BlowAndFall(FireCombo(gem, other), null);
		yield return ResolveBoard();
		swapped.Clear();
		yield return GrowQuicksand();
		level.DecrementTimerBombsTurns();
		ShowTimerBombs();
		busy = false;
		lastMoveTime = Time.time;
		if (onHitCell != null)
			onHitCell();
		CheckEnd();
	}

	/// <summary>
	/// Two specials swapped fire together; a colour bomb takes the colour of the gem it is swapped
	/// with (two colour bombs clear every colour).
	/// </summary>
	private HashSet<GemData> FireCombo(GemData gem, GemData other)
	{
		HashSet<GemData> blown = new HashSet<GemData>();
		if (gem.libItem == GemLibrary.instance.colorBombItem && other.libItem == gem.libItem)
			level.gems.list.FindAll(each => each.libItem.isColored).ForEach(each => Hit(each, blown));
		Hit(gem, blown, other.color);
		Hit(other, blown, gem.color);
		return blown;
	}

	/// <summary>
	/// The whip button: with one in stock, the next touched cell is hit; it costs the whip, no turn.
	/// </summary>
	private void OnWhipClick(GameObject button)
	{
		if (paused || busy || whipMode || AskBoostIfNone(BoostLibrary.ID_WHIP))
			return;
		whipMode = true;
		if (onWhipChooseCell != null)
			onWhipChooseCell();
	}

	/// <summary>
	/// With none of the boost in stock the level pauses and the ask-boost window offers it; its close resumes play.
	/// </summary>
	private bool AskBoostIfNone(int boostID)
	{
		int count;
		if (UserData.instance.boosts.TryGetValue(boostID, out count) && count > 0)
			return false;
		Pause();
		WindowsManager.instance.ShowAskBoost(boostID);
		return true;
	}

	private IEnumerator PlayWhip(CellData cell)
	{
		List<Vector2> availableCells = TutorialController.instance.availableCells;
		if (cell.gem == null || (availableCells.Count > 0 && !availableCells.Contains(new Vector2(cell.row, cell.col))))
			yield break;
		busy = true;
		whipMode = false;
		UserData.instance.DecrementBoost(BoostLibrary.ID_WHIP);
		HashSet<GemData> blown = new HashSet<GemData>();
		Hit(cell.gem, blown);
		yield return BlowAndFall(blown, null);
		yield return ResolveBoard();
		busy = false;
		lastMoveTime = Time.time;
		if (onHitCell != null)
			onHitCell();
		CheckEnd();
	}

	/// <summary>
	/// The freeze button on a time level: the clock stops for the boost's seconds.
	/// </summary>
	private void OnFreezeClick(GameObject button)
	{
		if (paused || isFreezeTime || level.levelLib.restriction.isTurnType || AskBoostIfNone(BoostLibrary.ID_FREEZE_TIME))
			return;
		UserData.instance.DecrementBoost(BoostLibrary.ID_FREEZE_TIME);
		level.StopTimer();
		isFreezeTime = true;
		this.Invoke(BoostLibrary.instance.GetItem(BoostLibrary.ID_FREEZE_TIME).effectCounter, delegate
		{
			isFreezeTime = false;
			if (!paused)
				level.StartTimer();
		});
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
			while ((matches = FindMatches()).Count > 0 || FindSecondaryBombs().Count > 0 || TakeRunes())
			{
				HashSet<GemData> blown = matches.Count > 0 ? RemoveMatches(matches, self) : FindSecondaryBombs();
				self = null;
				yield return BlowAndFall(blown, matches);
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
	/// Each group scores its gem count times GEM_SCORE times the coefficient of its largest match,
	/// and its gems are hit. A group with a line of four makes a line (vertical when the four stand
	/// up), one with lines across and down a bomb, a line of five a colour bomb: MatchType decides,
	/// and the swapped gem of the group, else one where the largest match crosses, becomes it.
	/// </summary>
	private HashSet<GemData> RemoveMatches(List<List<GemData>> matches, Match3 self)
	{
		GemLibrary lib = GemLibrary.instance;
		HashSet<GemData> blown = new HashSet<GemData>();
		List<KeyValuePair<GemData, MatchType>> made = new List<KeyValuePair<GemData, MatchType>>();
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
			GemData special = type.size < 4 ? null : group.Find(gem => swapped.Contains(gem) && gem.libItem == lib.simpleItem) ?? group.Find(gem => gem.libItem == lib.simpleItem && GetMatchType(gem) == type);
			if (special != null)
				made.Add(new KeyValuePair<GemData, MatchType>(special, type));
			foreach (Match3 match3 in new Match3[] { match3All, self })
			{
				if (match3 == null)
					continue;
				match3.match3++;
				if (special != null && type.size == 4)
					match3.matchLine++;
				else if (type == MatchType.FIGURE_OF_FIVE)
					match3.matchBomb++;
				else if (type == MatchType.LINE_OF_FIVE)
					match3.matchColor++;
			}
			foreach (GemData gem in group)
			{
				if (gem != special)
					Hit(gem, blown);
			}
		}
		foreach (KeyValuePair<GemData, MatchType> pair in made)
		{
			GemLibItem item = pair.Value == MatchType.LINE_OF_FIVE ? lib.colorBombItem : pair.Value == MatchType.FIGURE_OF_FIVE ? lib.bombItem : lib.lineItem;
			blown.Remove(pair.Key);
			level.gems.TransformGem(pair.Key, item, pair.Value == MatchType.LINE_OF_FOUR_VER);
			gemViews[pair.Key].ShowTransformation();
		}
		return blown;
	}

	/// <summary>
	/// Adds the gem to those blown, with what it sets off: a line its row or column, a bomb the cells
	/// within its blowRadius, a colour bomb every gem of the colour (that of a gem on the board when
	/// none is given).
	/// </summary>
	private void Hit(GemData gem, HashSet<GemData> blown, ColorLibItem color = null)
	{
		if (gem == null || gem.libItem == null || !blown.Add(gem))
			return;
		GemLibrary lib = GemLibrary.instance;
		CellData cell = gem.cell;
		if (cell.hasFetter)
			return;
		if (gem.libItem == lib.lineItem)
		{
			foreach (CellData other in level.cells.list)
			{
				if (gem.isVertical ? other.col == cell.col : other.row == cell.row)
					Hit(other.gem, blown);
			}
		}
		else if (gem.libItem == lib.bombItem)
		{
			foreach (CellData other in level.cells.list)
			{
				if (Math.Abs(other.row - cell.row) <= gem.blowRadius && Math.Abs(other.col - cell.col) <= gem.blowRadius)
					Hit(other.gem, blown);
			}
		}
		else if (gem.libItem == lib.colorBombItem)
		{
			if (color == null)
				color = level.gems.list.FindAll(other => other.color != null).GetRandomElement().color;
			foreach (GemData other in level.gems.list.ToArray())
			{
				if (other.libItem.isColored && other.color == color)
					Hit(other, blown);
			}
		}
	}

	/// <summary>
	/// Bombs left after their first trigger, to go off again once the board has fallen.
	/// </summary>
	private HashSet<GemData> FindSecondaryBombs()
	{
		HashSet<GemData> blown = new HashSet<GemData>();
		foreach (KeyValuePair<GemData, GemView> pair in gemViews)
		{
			if (pair.Value.State is SecondaryBombGemViewState)
				Hit(pair.Key, blown);
		}
		return blown;
	}

	/// <summary>
	/// Runes that have come down onto a rune receiver are taken for the guide goal.
	/// </summary>
	private bool TakeRunes()
	{
		bool taken = false;
		foreach (GemData gem in level.gems.list.ToArray())
		{
			if (!gem.libItem.isGuidable || !gem.cell.hasRuneReceiver)
				continue;
			level.RemoveRuneGem(gem);
			RemoveView(gem);
			taken = true;
		}
		return taken;
	}

	/// <summary>
	/// The blown gems go: a fettered one loses its fetter and stays, a bomb's first trigger leaves
	/// it in its second state; a gem off a shell hits the shell (a colour shell only by its
	/// colour), blocks beside it are hit and quicksand beside it is cleared. Gems blown by specials
	/// score GEM_SCORE each. Then the board falls.
	/// </summary>
	private IEnumerator BlowAndFall(HashSet<GemData> blown, List<List<GemData>> matches)
	{
		GemLibrary lib = GemLibrary.instance;
		HashSet<CellData> hitBlocks = new HashSet<CellData>();
		foreach (GemData gem in blown)
		{
			CellData cell = gem.cell;
			if (cell.hasFetter)
			{
				cell.RemoveFetter();
				cellViews[cell].BlowFetter(ShowParts);
				continue;
			}
			if (matches == null || !matches.Exists(group => group.Contains(gem)))
				level.AddScore(GEM_SCORE);
			if (gem.libItem == lib.bombItem && !(gemViews[gem].State is SecondaryBombGemViewState))
			{
				gemViews[gem].ShowTransformation();
				continue;
			}
			if (cell.shell != null && (cell.shellColor == null || cell.shellColor == gem.color))
			{
				cell.TransformShell();
				cellViews[cell].TransformShell(ShowParts);
			}
			foreach (CellData next in new CellData[] { cell.topCell, cell.bottomCell, cell.leftCell, cell.rightCell })
			{
				if (next != null && next.block != null && hitBlocks.Add(next))
				{
					next.TransformBlock();
					cellViews[next].TransformBlock(ShowParts);
				}
				if (next != null && next.hasQuicksand)
				{
					next.RemoveQuicksand();
					cellViews[next].DeleteQuicksand();
					quicksandCleared = true;
				}
			}
			RemoveGem(gem);
		}
		yield return new WaitForSeconds(BLOW_TIME);
		yield return Fall();
	}

	/// <summary>
	/// A turn that cleared no quicksand lets the quicksand grow over a gem beside it
	/// (CellListData.GetQuicksandGrowth); a board it leaves with no move is shuffled.
	/// </summary>
	private IEnumerator GrowQuicksand()
	{
		CellListData cells = level.cells;
		if (!cells.quicksandModeLevel || quicksandCleared)
			yield break;
		cells.needCreateNewQuicksand = true;
		CellData cell = cells.GetQuicksandGrowth();
		if (cell == null)
			yield break;
		cells.needCreateNewQuicksand = false;
		level.gems.RemoveGem(cell.gem);
		RemoveView(cell.gem);
		cell.AddQuicksand();
		cellViews[cell].ShowQuicksand(null);
		yield return ResolveBoard();
	}

	/// <summary>
	/// Plays a piece's parts clip once and gives it back.
	/// </summary>
	private static void ShowParts(MovieClip parts, MovieClip back, Action callback)
	{
		parts.Play(callback);
	}

	/// <summary>
	/// A bird goes to the bird goal, a timer bomb to the bomb goal, a coloured gem to the colour goal;
	/// a gem carrying extra time adds its seconds to the clock.
	/// </summary>
	private void RemoveGem(GemData gem)
	{
		GemLibrary lib = GemLibrary.instance;
		if (gem.color != null)
			level.IncrementColorCollection(gem.color);
		if (gem.containsExtraTime)
			level.ForcedAddTime(Controls.instance.extraTimeCount);
		if (gem.libItem == lib.birdItem)
			level.RemoveBirdGem(gem);
		else
		{
			if (gem.libItem == lib.timerBombItem)
				level.onTimerBombTransformedOut(gem);
			level.gems.RemoveGem(gem);
		}
		RemoveView(gem);
	}

	private void RemoveView(GemData gem)
	{
		GemView view = gemViews[gem];
		gemViews.Remove(gem);
		view.BlowAndSelfRemove(null);
		Destroy(view.gameObject);
		gem.cell.gem = null;
		gem.Cleanup();
	}

	/// <summary>
	/// Each timer bomb's label shows its turns left.
	/// </summary>
	private void ShowTimerBombs()
	{
		if (level.TimerBombs == null)
			return;
		foreach (GemData bomb in level.TimerBombs)
		{
			if (gemViews.ContainsKey(bomb) && gemViews[bomb].TimerBomb != null)
				gemViews[bomb].TimerBomb.GetComponent<UILabel>().text = bomb.turnsTillExplosion.ToString();
		}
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
	/// board and from an input portal out of its output portal; an empty generator cell takes a new
	/// gem from LevelData.GenerateNewGem, which comes in from above. A cell nothing can fall into
	/// from above takes a gem diagonally from above. Each gem then falls once to where it ends up.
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
					CellData portal;
					CellData source = FindFallSource(cell, out portal);
					GemData gem;
					if (source != null)
					{
						gem = source.gem;
						source.gem = null;
						if (portal != null)
							gemViews[gem].transform.localPosition = CellPosition(portal) + new Vector3(0, CELL_HEIGHT);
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
					Place(gem, cell, fallen);
					changed = true;
				}
			}
			if (!changed)
				changed = FallDiagonal(fallen);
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

	private static void Place(GemData gem, CellData cell, List<GemData> fallen)
	{
		gem.cell = cell;
		cell.gem = gem;
		if (!fallen.Contains(gem))
			fallen.Add(gem);
	}

	/// <summary>
	/// Moves one gem down to the lowest empty cell that nothing falls into from above
	/// (CellListData.IsAllowsFallInDiagonal), from the cell above on its left or right.
	/// </summary>
	private bool FallDiagonal(List<GemData> fallen)
	{
		CellListData cells = level.cells;
		for (int row = cells.rowCount - 1; row >= 0; row--)
		{
			foreach (CellData cell in cells.matrix[row])
			{
				if (!cell.enabled || cell.gem != null || !cell.IsAllowsVerticalFallIn() || !cells.IsAllowsFallInDiagonal(cell))
					continue;
				foreach (CellData source in new CellData[] { cell.topLeftCell, cell.topRightCell })
				{
					if (source == null || !source.enabled || source.gem == null || !source.IsAllowsDiagonalFallOut())
						continue;
					GemData gem = source.gem;
					source.gem = null;
					Place(gem, cell, fallen);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The nearest cell above whose gem can drop into this one, or null when something holds it. An
	/// output portal's cell above is its input portal's cell; the gem comes out at the output
	/// portal, given back as portal.
	/// </summary>
	private static CellData FindFallSource(CellData cell, out CellData portal)
	{
		portal = null;
		for (CellData below = cell, above = Above(cell); above != null; below = above, above = Above(above))
		{
			if (below.hasPortal && !below.hasPortalInput)
				portal = below;
			if (!above.enabled)
				continue;
			if (above.gem != null)
				return above.IsAllowsVerticalFallOut() ? above : null;
			if (!above.IsAllowsVerticalFallIn() || !above.IsAllowsVerticalFallOut())
				return null;
		}
		return null;
	}

	/// <summary>
	/// The cell a gem falls into this one from: an input portal feeds only its output portal.
	/// </summary>
	private static CellData Above(CellData cell)
	{
		if (cell.hasPortal && !cell.hasPortalInput)
			return cell.topPortalCell;
		return cell.topCell != null && cell.topCell.hasPortalInput ? null : cell.topCell;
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
		else if (level.hasExpiredTimerBombs())
			OnBomb();
		else if (level.CheckOutOfMoves(stamp))
			OutOfMoves();
	}

	/// <summary>
	/// A timer bomb ran out: the level is lost, unless the level offers the bomb reload, which
	/// winds the bombs back.
	/// </summary>
	private void OnBomb()
	{
		Pause();
		if (level.levelLib.boostAfterLosing.Contains(BoostLibrary.ID_RELOAD_TIME_ON_BOMB))
			WindowsManager.instance.ShowAdditionalMoves(level, BoostLibrary.instance.GetItem(BoostLibrary.ID_RELOAD_TIME_ON_BOMB), delegate
			{
				level.restoreTimerBombs();
				ShowTimerBombs();
			});
		else
			WindowsManager.instance.ShowLevelFail(level);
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
