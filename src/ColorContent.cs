/*
 * Creates the pooled visuals tied to one color: gem, clew, bird and timer bomb helpers from the
 * gems prefab, plus one ShellContent per colored shell library item from the special tiles prefab,
 * keyed by that item's id. GetShell and FillShells work on that shell dictionary. Clear empties
 * every pool but keeps the dictionary entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorContent {
    
    public ColorContent(ColorLibItem color) {
	    var prefab = Resources.Load<GameObject>("Gems/gems");
		gem = new GemContent(prefab, color.id);
		clew = new ClewContent(prefab, color.id);
		bird = new BirdContent(prefab, color.id);
		timerbomb = new TimerBombContent(prefab, color.id);

		prefab = Resources.Load<GameObject>("SpecialTiles/specialTiles");
		foreach (var item in CellElementLibrary.instance.colorShellItems)
		{
			this.shellDict[item.id] = new ShellContent(prefab, this.GetShellID(item, color));
		}
    }

    public GemContent gem { get; private set; }
	public ClewContent clew { get; private set; }
    public BirdContent bird { get; private set; }
    public TimerBombContent timerbomb { get; private set; }

	Dictionary<int, ShellContent> shellDict = new Dictionary<int, ShellContent>();

    /// <summary>
    /// Maps a color id and a shell library id to a clip id. Only shell ids 16 and 17 get one, as
    /// two consecutive strings per color. Any other pair, including color id 9, returns
    /// string.Empty, and the ShellContent is still created with it.
    /// </summary>
    private string GetShellID(CellElementLibItem lib, ColorLibItem color)
	{
		if (color.id == 1)
		{
			if(lib.id == 16)
			{
				return "18";
			}
			if(lib.id == 17)
			{
				return "19";
			}
			return string.Empty;
		}
		if (color.id == 2)
		{
			if (lib.id == 16)
			{
				return "20";
			}
			if (lib.id == 17)
			{
				return "21";
			}
			return string.Empty;
		}
		if (color.id == 3)
		{
			if (lib.id == 16)
			{
				return "22";
			}
			if (lib.id == 17)
			{
				return "23";
			}
			return string.Empty;
		}
		if (color.id == 4)
		{
			if (lib.id == 16)
			{
				return "24";
			}
			if (lib.id == 17)
			{
				return "25";
			}
			return string.Empty;
		}
		if (color.id == 5)
		{
			if (lib.id == 16)
			{
				return "26";
			}
			if (lib.id == 17)
			{
				return "27";
			}
			return string.Empty;
		}
		if (color.id == 6)
		{
			if (lib.id == 16)
			{
				return "28";
			}
			if (lib.id == 17)
			{
				return "29";
			}
			return string.Empty;
		}
		if (color.id == 7)
		{
			if (lib.id == 16)
			{
				return "30";
			}
			if (lib.id == 17)
			{
				return "31";
			}
			return string.Empty;
		}
		if (color.id == 8)
		{
			if (lib.id == 16)
			{
				return "32";
			}
			if (lib.id == 17)
			{
				return "33";
			}
			return string.Empty;
		}
		if (color.id == 10)
		{
			if (lib.id == 16)
			{
				return "34";
			}
			if (lib.id == 17)
			{
				return "35";
			}
			return string.Empty;
		}

		return string.Empty;
	}

	/// <summary>
	/// Works like a key lookup and returns null for a library item with no entry.
	/// </summary>
	public ShellContent GetShell(CellElementLibItem lib)
	{
		foreach(var shell in this.shellDict)
		{
			if(shell.Key == lib.id)
			{
				return shell.Value;
			}
		}
		return null;
	}
	/// <summary>
	/// Calls Fill(count) only on each shell's front parts.
	/// </summary>
	public void FillShells(int count)
	{
		foreach(var shell in this.shellDict.Values)
		{
			shell.partsFront.Fill(count);
		}
	}

	public void Clear()
	{
        gem.Clear();
		clew.Clear();
		bird.Clear();
		timerbomb.Clear();
		foreach (var shell in shellDict.Values)
		{
			shell.Clear();
		}
    }
}
