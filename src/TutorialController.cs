/*
 * Runs the scripted board tutorials. Levels 0 to 7 are mapped to scenarios, and a scenario runs
 * only if UserData says it has not been passed. Most scenarios open a help window whose callback
 * is step 1. Each step fills the public availableCells list, frames those cells with
 * TutorialHider, points at them with TutorialArrow and subscribes the next step to a PlayPanel
 * event. Every step unsubscribes itself before doing anything else, so one hit advances exactly
 * one step. The last step clears the overlays and calls FinishScenario, which records the level
 * stored in currentScenario as passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialController
{
	public enum Scenarios
	{
		INTRODUCE,
		MATCH3,
		BOMB,
		LINE,
		BOMB_AND_LINE,
		CBOMB,
		SHELL,
		BOOST_WHIP
	}

	/// <summary>
	/// True only between whip step 1 and step 2.
	/// </summary>
	private bool needShowArrowForBoost;
	/// <summary>
	/// Keyed by level ID. Only IDs 0 to 7 are present, each with its own scenario.
	/// </summary>
	private Dictionary<int, Scenarios> scenarios = new Dictionary<int, Scenarios>();
	/// <summary>
	/// Holds -1 while no scenario is running. FinishScenario records a pass only for a value of 0
	/// or more.
	/// </summary>
	private int currentScenario = -1;
	/// <summary>
	/// Holds the (row, col) cells allowed in the current step, with x as the row and y as the
	/// column. It is cleared at the start of each step and on finish.
	/// </summary>
	public List<Vector2> availableCells = new List<Vector2>();
	private static readonly TutorialController _instance = new TutorialController();

	public static TutorialController instance
	{
		get
		{
			return TutorialController._instance;
		}
	}

	/// <summary>
	/// Runs when the static instance is created, so the scenario map is filled before any lookup.
	/// </summary>
	public TutorialController()
	{
		InitScenarios();
		GlobalSceneManager.instance.onScreenOrientationChange += UpdateOrientation;
	}

	public void UpdateOrientation(ScreenOrientation newOrientation)
	{
		if (needShowArrowForBoost)
		{
		}
	}

	private void InitScenarios()
	{
		scenarios.Add(0, Scenarios.INTRODUCE);
		scenarios.Add(1, Scenarios.MATCH3);
		scenarios.Add(2, Scenarios.BOMB);
		scenarios.Add(3, Scenarios.LINE);
		scenarios.Add(4, Scenarios.BOMB_AND_LINE);
		scenarios.Add(5, Scenarios.CBOMB);
		scenarios.Add(6, Scenarios.SHELL);
		scenarios.Add(7, Scenarios.BOOST_WHIP);
	}

	public bool CheckNeedTutorial(int levelID)
	{
		// Unmapped levels return false without reading UserData.
		if (!scenarios.ContainsKey(levelID))
		{
			return false;
		}
		// A true result means the scenario has just been started, not only that it is pending.
		bool needTutorial = !TestScenatioPassed(levelID);
		if (needTutorial)
		{
			ShowScenario(levelID);
		}
		return needTutorial;
	}

	public bool TestScenatioPassed(int levelID)
	{
		return UserData.instance.tutorial.TestScenarioPassed(levelID);
	}

	public Scenarios GetScenarioByLevelID(int levelID)
	{
		// Only IDs 0 to 7 exist in the map. Any other ID makes the indexer throw
		// KeyNotFoundException.
		return scenarios[levelID];
	}

	private void ShowScenario(int levelID)
	{
		if (scenarios.ContainsKey(levelID))
		{
			// Every case sets currentScenario before it launches, so FinishScenario knows which
			// level to record.
			switch (scenarios[levelID])
			{
			case Scenarios.INTRODUCE:
				currentScenario = levelID;
				ShowIntroduceScenario(levelID);
				break;
			case Scenarios.MATCH3:
				currentScenario = levelID;
				ShowMatch3Scenario(levelID);
				break;
			case Scenarios.BOMB:
				currentScenario = levelID;
				ShowBombScenario(levelID);
				break;
			case Scenarios.LINE:
				currentScenario = levelID;
				ShowLineScenario(levelID);
				break;
			case Scenarios.BOMB_AND_LINE:
				currentScenario = levelID;
				ShowBombAndLineScenario(levelID);
				break;
			case Scenarios.CBOMB:
				currentScenario = levelID;
				ShowCBombScenario(levelID);
				break;
			case Scenarios.SHELL:
				currentScenario = levelID;
				ShowShellScenario(levelID);
				break;
			case Scenarios.BOOST_WHIP:
				currentScenario = levelID;
				ShowBoostWhipScenario(levelID);
				break;
			}
		}
	}

	private void ShowIntroduceScenario(int scenarioID)
	{
		// INTRODUCE opens no window. It grants one whip boost and finishes at once.
		UserData.instance.AddBoost(BoostLibrary.ID_WHIP, 1);
		FinishScenario();
	}

	private void ShowMatch3Scenario(int scenarioID)
	{
		WindowsManager.instance.ShowTutorialHelp(scenarioID, Match3ScenarioStep1);
	}

	private void Match3ScenarioStep1()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(0f, 1f));
		availableCells.Add(new Vector2(0f, 2f));
		// A colCount of 4 gives a frame one row high covering columns 1 to 4 of row 0.
		ShowHiderForCells(0, 1, 4);
		ShowArrowForCells(0, 1);
		// The next board hit runs step 2.
		PlayPanel.instance.onHitCell += Match3ScenarioStep2;
	}

	private void Match3ScenarioStep2()
	{
		availableCells.Clear();
		PlayPanel.instance.onHitCell -= Match3ScenarioStep2;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		FinishScenario();
	}

	private void ShowBombScenario(int scenarioID)
	{
		WindowsManager.instance.ShowTutorialHelp(scenarioID, BombScenarioStep1);
	}

	private void BombScenarioStep1()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(1f, 3f));
		availableCells.Add(new Vector2(1f, 4f));
		ShowHiderForCells(1, 3, 2);
		ShowArrowForCells(1, 3);
		PlayPanel.instance.onHitCell += BombScenarioStep2;
	}

	private void BombScenarioStep2()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(2f, 4f));
		availableCells.Add(new Vector2(3f, 4f));
		PlayPanel.instance.onHitCell -= BombScenarioStep2;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		// The frame is 1 column wide and 4 rows tall, starting at row 2, column 4. The arrow is
		// turned -90 degrees.
		ShowHiderForCells(2, 4, 1, 4);
		ShowArrowForCells(2, 4, -90);
		PlayPanel.instance.onHitCell += BombScenarioStep3;
	}

	private void BombScenarioStep3()
	{
		availableCells.Clear();
		PlayPanel.instance.onHitCell -= BombScenarioStep3;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		FinishScenario();
	}

	private void ShowLineScenario(int scenarioID)
	{
		WindowsManager.instance.ShowTutorialHelp(scenarioID, LineScenarioStep1);
	}

	private void LineScenarioStep1()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(1f, 3f));
		availableCells.Add(new Vector2(2f, 3f));
		ShowHiderForCells(1, 3, 1, 2);
		ShowArrowForCells(1, 3, -90);
		PlayPanel.instance.onHitCell += LineScenarioStep2;
	}

	private void LineScenarioStep2()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(2f, 3f));
		availableCells.Add(new Vector2(3f, 3f));
		PlayPanel.instance.onHitCell -= LineScenarioStep2;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		ShowHiderForCells(2, 3, 1, 4);
		ShowArrowForCells(2, 3, -90);
		PlayPanel.instance.onHitCell += LineScenarioStep3;
	}

	private void LineScenarioStep3()
	{
		availableCells.Clear();
		PlayPanel.instance.onHitCell -= LineScenarioStep3;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		FinishScenario();
	}

	private void ShowBombAndLineScenario(int scenarioID)
	{
		WindowsManager.instance.ShowTutorialHelp(scenarioID, BombAndLineScenarioStep1);
	}

	private void BombAndLineScenarioStep1()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(4f, 2f));
		availableCells.Add(new Vector2(4f, 3f));
		ShowHiderForCells(4, 2, 2, 1);
		ShowArrowForCells(4, 2);
		PlayPanel.instance.onHitCell += BombAndLineScenarioStep2;
	}

	private void BombAndLineScenarioStep2()
	{
		availableCells.Clear();
		PlayPanel.instance.onHitCell -= BombAndLineScenarioStep2;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		FinishScenario();
	}

	private void ShowCBombScenario(int scenarioID)
	{
		WindowsManager.instance.ShowTutorialHelp(scenarioID, CBombScenarioStep1);
	}

	private void CBombScenarioStep1()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(3f, 4f));
		availableCells.Add(new Vector2(4f, 4f));
		ShowHiderForCells(3, 4, 1, 2);
		ShowArrowForCells(3, 4, -90);
		PlayPanel.instance.onHitCell += CBombScenarioStep2;
	}

	private void CBombScenarioStep2()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(4f, 4f));
		availableCells.Add(new Vector2(5f, 4f));
		PlayPanel.instance.onHitCell -= CBombScenarioStep2;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		ShowHiderForCells(4, 4, 1, 2);
		ShowArrowForCells(4, 4, -90);
		PlayPanel.instance.onHitCell += CBombScenarioStep3;
	}

	private void CBombScenarioStep3()
	{
		availableCells.Clear();
		PlayPanel.instance.onHitCell -= CBombScenarioStep3;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		FinishScenario();
	}

	private void ShowShellScenario(int scenarioID)
	{
		WindowsManager.instance.ShowTutorialHelp(scenarioID, ShellScenarioStep1);
	}

	private void ShellScenarioStep1()
	{
		availableCells.Clear();
		availableCells.Add(new Vector2(1f, 1f));
		availableCells.Add(new Vector2(2f, 1f));
		ShowHiderForCells(1, 1, 1, 4);
		ShowArrowForCells(1, 1, -90);
		PlayPanel.instance.onHitCell += ShellScenarioStep2;
	}

	private void ShellScenarioStep2()
	{
		availableCells.Clear();
		PlayPanel.instance.onHitCell -= ShellScenarioStep2;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		FinishScenario();
	}

	private void ShowBoostWhipScenario(int scenarioID)
	{
		WindowsManager.instance.ShowTutorialHelp(scenarioID, BoostWhipScenarioStep1);
	}

	private void BoostWhipScenarioStep1()
	{
		needShowArrowForBoost = true;
		// A whip boost is granted only if the user has none, so the step can always be completed.
		if (!UserData.instance.boosts.ContainsKey(BoostLibrary.ID_WHIP) || UserData.instance.boosts[BoostLibrary.ID_WHIP] <= 0)
		{
			UserData.instance.AddBoost(BoostLibrary.ID_WHIP, 1);
		}
		// This step waits for a whip target to be chosen, not for a cell hit.
		PlayPanel.instance.onWhipChooseCell += BoostWhipScenarioStep2;
	}

	private void BoostWhipScenarioStep2()
	{
		PlayPanel.instance.onWhipChooseCell -= BoostWhipScenarioStep2;
		needShowArrowForBoost = false;
		TutorialArrow.instance.Hide();
		availableCells.Clear();
		availableCells.Add(new Vector2(5f, 4f));
		// Frames the single cell at row 5, column 4. No arrow is shown in this step.
		ShowHiderForCells(5, 4);
		PlayPanel.instance.onHitCell += BoostWhipScenarioStep3;
	}

	private void BoostWhipScenarioStep3()
	{
		availableCells.Clear();
		PlayPanel.instance.onHitCell -= BoostWhipScenarioStep3;
		TutorialHider.instance.Hide();
		TutorialArrow.instance.Hide();
		FinishScenario();
	}

	private void FinishScenario()
	{
		availableCells.Clear();
		if (currentScenario >= 0)
		{
			UserData.instance.tutorial.PassScenario(currentScenario);
			// Reset to -1 so a repeated finish cannot record the level again.
			currentScenario = -1;
		}
	}

	private void ShowHiderForCells(int baseRow, int baseCol, int colCount = 1, int rowCount = 1)
	{
		// The rect is shifted half a cell up and left, so cell centers sit at col*W and row*H. For
		// example, with W = H = 100, baseRow 0, baseCol 1 and colCount 4, the rect has x 50, y
		// -50, width 400 and height 100.
		Rect rect = new Rect(baseCol * PlayPanel.CELL_WIDTH - PlayPanel.CELL_WIDTH * 0.5f, baseRow * PlayPanel.CELL_HEIGHT - PlayPanel.CELL_HEIGHT * 0.5f, PlayPanel.CELL_WIDTH, PlayPanel.CELL_HEIGHT);
		rect.width *= colCount;
		rect.height *= rowCount;
		TutorialHider.instance.Show(rect);
	}

	private void ShowArrowForCells(int baseRow, int baseCol, int rotation = 0)
	{
		// The rect is not shifted, so the arrow sits at the center of the first framed cell.
		Rect rect = new Rect(baseCol * PlayPanel.CELL_WIDTH, baseRow * PlayPanel.CELL_HEIGHT, PlayPanel.CELL_WIDTH, PlayPanel.CELL_HEIGHT);
		TutorialArrow.instance.Show(rect, rotation);
	}

	private void ShowArrow(Vector3 position)
	{
		TutorialArrow.instance.Show(position);
	}

	/// <summary>
	/// Unsubscribes all three singletons from orientation changes. It does not hide any overlay
	/// that is still visible.
	/// </summary>
	public void Clear()
	{
		GlobalSceneManager.instance.onScreenOrientationChange -= UpdateOrientation;
		TutorialHider.instance.Clear();
		TutorialArrow.instance.Clear();
	}
}
