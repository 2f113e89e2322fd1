using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pooled art of the board cells that belongs to no colour: plain shells and blocks (one pair of
/// pools per cell element, keyed as "shell_" and "parts_front_" plus the element id), fetters,
/// quicksand, generators and portals. The rune receiver and the floor are prefabs that CellView
/// instantiates itself.
/// </summary>
public class CellContent
{
    private GameObject prefab;
    private GameObject runeReceiverPrefab;
    private GameObject floorPrefab;

    /// <summary>
    /// Shells and blocks share one dictionary, since every cell element has its own id. An entry is
    /// made the first time that element is asked for.
    /// </summary>
    private Dictionary<int, ShellContent> elementDict = new Dictionary<int, ShellContent> ();

    public CellContent ()
    {
        prefab = Resources.Load <GameObject> ( "SpecialTiles/specialTiles" );

        fetterShell      = new MovieClipPoolHelper ( prefab, "fetter" );
        fetterPartsFront = new MovieClipPoolHelper ( prefab, "parts_front_fetter" );

        quicksandShell = new MovieClipPoolHelper ( prefab, "quicksand" );
        gemGenerator   = new MovieClipPoolHelper ( prefab, "generator" );

        inputPortal                = new MovieClipPoolHelper ( prefab, "portal_input" );
        outputPortal               = new MovieClipPoolHelper ( prefab, "portal_output" );
        outputColorConverterPortal = new MovieClipPoolHelper ( prefab, "portal_output_color_converter" );

        runeReceiverPrefab = Resources.Load <GameObject> ( "SpecialTiles/runeReceiver" );
        floorPrefab        = Resources.Load <GameObject> ( "SpecialTiles/floor" );
    }

    public MovieClipPoolHelper fetterShell      { get; private set; }
    public MovieClipPoolHelper fetterPartsFront { get; private set; }

    public MovieClipPoolHelper quicksandShell { get; private set; }
    public MovieClipPoolHelper gemGenerator   { get; private set; }

    public MovieClipPoolHelper inputPortal                { get; private set; }
    public MovieClipPoolHelper outputPortal               { get; private set; }
    public MovieClipPoolHelper outputColorConverterPortal { get; private set; }

    /// <summary>
    /// For a shell with no colour; coloured shells come from ColorContent.
    /// </summary>
    public ShellContent GetShell ( CellElementLibItem lib )
    {
        return GetElement ( lib );
    }

    public ShellContent GetBlock ( CellElementLibItem lib )
    {
        return GetElement ( lib );
    }

    /// <summary>
    /// The prefab to instantiate, not an instance. Its sprite is on a child.
    /// </summary>
    public GameObject GetRuneReceiver ()
    {
        return runeReceiverPrefab;
    }

    /// <summary>
    /// The prefab to instantiate, not an instance. Its sprite is on a child.
    /// </summary>
    public GameObject GetFloor ()
    {
        return floorPrefab;
    }

    private ShellContent GetElement ( CellElementLibItem lib )
    {
        ShellContent content;
        if ( !elementDict.TryGetValue ( lib.id, out content ) )
        {
            content = new ShellContent ( prefab, lib.id.ToString () );
            elementDict [ lib.id ] = content;
        }
        return content;
    }

    public void Clear ()
    {
        fetterShell.     Clear ();
        fetterPartsFront.Clear ();

        quicksandShell.Clear ();
        gemGenerator.  Clear ();

        inputPortal.               Clear ();
        outputPortal.              Clear ();
        outputColorConverterPortal.Clear ();

        foreach ( ShellContent content in elementDict.Values )
        {
            content.Clear ();
        }
    }
}
