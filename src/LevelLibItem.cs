using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// One level: its board, colours, goals, limit and star grading. dotID is its number on the map;
/// usual levels follow one another by dotID.
/// </summary>
[System.Serializable]
public class LevelLibItem : BaseLibItem
{
	public const string TYPE_USUAL = "usual";
	private const string TYPE_BONUS = "bonus";

	/// <summary>
	/// Generator ids that make the generators drop garbage as well as gems.
	/// </summary>
	public const int ID_MOVABLE_GARBAGE_GENERATOR = 1;
	public const int ID_ANTILINE_GARBAGE_GENERATOR = 2;

	[SerializeField]
	public int dotID = 0;

	[SerializeField]
	public string type = TYPE_USUAL;

	[SerializeField]
	public string additionalDescription;

	[SerializeField]
	public LevelRestriction restriction;

	[SerializeField]
	public LevelConditions conditions;

	/// <summary>
	/// Scores for one, two and three stars; the first is the score needed to win.
	/// </summary>
	[SerializeField]
	public List<int> gradingPoints = new List<int>();

	[SerializeField]
	private List<int> levelColors = new List<int>();

	[SerializeField]
	public List<int> boostBeforeStarts = new List<int>();

	[SerializeField]
	public List<int> boostAfterLosing = new List<int>();

	[SerializeField]
	public List<int> generators = new List<int>();

	/// <summary>
	/// A board filled at random, with runes starting on the generators; otherwise customFillColors
	/// is placed first and the rest is filled at random.
	/// </summary>
	[SerializeField]
	public bool isFreeGreneration = false;

	[SerializeField]
	public bool isGenerateMovableGarbage = false;

	[SerializeField]
	public bool generateTimerBombs = false;

	/// <summary>
	/// Turns a timer bomb waits before it explodes.
	/// </summary>
	[SerializeField]
	public int timerBombTurnsCount = 0;

	/// <summary>
	/// New timer bombs drop after 1 to timerBombMaxInterval - 1 turns.
	/// </summary>
	[SerializeField]
	public int timerBombMaxInterval = 0;

	[SerializeField]
	public List<CustomFillColorStruct> customFillColors = new List<CustomFillColorStruct>();

	[SerializeField]
	public int rowCount = 0;

	[SerializeField]
	public int colCount = 0;

	/// <summary>
	/// The enabled cells of the board; the others are holes.
	/// </summary>
	[SerializeField]
	public List<FieldCellStruct> cells = new List<FieldCellStruct>();

	/// <summary>
	/// The board is read from field: its rows from top to bottom, each a list of cells. A cell is
	/// null for a hole, a list of cell element ids ([] for a plain cell), or an object with the
	/// fields of FieldCellStruct for a portal or a coloured shell.
	/// </summary>
	public LevelLibItem(JToken source)
	{
		id = (int)source["id"];
		title = (string)source["title"];
		dotID = (int)source["dotID"];
		type = (string)source["type"] ?? TYPE_USUAL;
		additionalDescription = (string)source["additionalDescription"];
		restriction = source["restriction"].ToObject<LevelRestriction>();
		conditions = new LevelConditions(source["conditions"]);
		gradingPoints = ReadIntList(source["gradingPoints"]);
		levelColors = ReadIntList(source["colors"]);
		boostBeforeStarts = ReadIntList(source["boostBeforeStarts"]);
		boostAfterLosing = ReadIntList(source["boostAfterLosing"]);
		generators = ReadIntList(source["generators"]);
		isFreeGreneration = source.Value<bool>("isFreeGreneration");
		isGenerateMovableGarbage = source.Value<bool>("isGenerateMovableGarbage");
		generateTimerBombs = source.Value<bool>("generateTimerBombs");
		timerBombTurnsCount = source.Value<int>("timerBombTurnsCount");
		timerBombMaxInterval = source.Value<int>("timerBombMaxInterval");

		if (source["customFillColors"] != null)
		{
			foreach (JToken item in source["customFillColors"])
				customFillColors.Add(new CustomFillColorStruct(item));
		}

		LoadField((JArray)source["field"]);
	}

	private void LoadField(JArray field)
	{
		rowCount = field.Count;
		for (int row = 0; row < field.Count; row++)
		{
			JArray cellsOfRow = (JArray)field[row];
			colCount = Mathf.Max(colCount, cellsOfRow.Count);
			for (int col = 0; col < cellsOfRow.Count; col++)
			{
				JToken cellSource = cellsOfRow[col];
				if (cellSource.Type == JTokenType.Null)
					continue;

				FieldCellStruct cell;
				if (cellSource.Type == JTokenType.Array)
				{
					cell = new FieldCellStruct();
					cell.elements = cellSource.ToObject<List<int>>();
				}
				else
				{
					cell = cellSource.ToObject<FieldCellStruct>();
				}
				cell.row = row;
				cell.col = col;
				cells.Add(cell);
			}
		}
	}

	private static List<int> ReadIntList(JToken source)
	{
		return (source != null) ? source.ToObject<List<int>>() : new List<int>();
	}

	/// <summary>
	/// The level's gem colour ids. A copy: callers may take colours out of it for their own use.
	/// </summary>
	public List<int> colors
	{
		get { return new List<int>(levelColors); }
	}

	public bool isUsualType
	{
		get { return type == TYPE_USUAL; }
	}

	public bool isBonusType
	{
		get { return type == TYPE_BONUS; }
	}

	/// <summary>
	/// The first goal of that type, or null.
	/// </summary>
	public BaseLevelCondition FindCondition(int conditionType)
	{
		return conditions.allConditions.Find(item => item.type == conditionType);
	}

	public bool HasGeneratorID(int generatorID)
	{
		return generators.Contains(generatorID);
	}

	/// <summary>
	/// The number of grading points the score reaches: 0 to 3.
	/// </summary>
	public int GetCompleteStarsCount(int score)
	{
		int result = 0;
		foreach (int points in gradingPoints)
		{
			if (score >= points)
				result++;
		}
		return result;
	}
}
