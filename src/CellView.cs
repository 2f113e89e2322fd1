/*
 * Draws one board cell. Load reads the CellData flags and adds a pooled or instantiated visual for
 * each element, and every Add step also reparents the cell under the back, front or high-front
 * layer. During play, TransformShell and TransformBlock return the old clip to its pool and pass a
 * pooled parts clip to a function the caller supplies. BlowFetter does the same for the fetter,
 * and the quicksand methods animate quicksand in and out. Cleanup returns the clips held in fields
 * to their pools and hides the cell.
 */
using System;
using UnityEngine;

public class CellView : MonoBehaviour
{
    /// <summary>
    /// The same 0.4 scale the gem view states use: clips are shrunk by it and sprite bounds are
    /// multiplied by it.
    /// </summary>
    const float SCALE = 0.4f;

    CellData cell;

    Transform backLayer;
    Transform frontLayer;
    Transform highFrontLayer;

    /// <summary>
    /// The shell and block types last drawn, kept so that the transform methods can find the pool
    /// of the current clip after CellData has changed.
    /// </summary>
    CellElementLibItem lastShell;
    CellElementLibItem lastBlock;

    /// <summary>
    /// Each clip field is paired with the pool it came from, so Cleanup can return the clip to that
    /// same pool.
    /// </summary>
    MovieClip shellMC;
    MovieClipPoolHelper shellPoolHelper;

    MovieClip blockMC;
    MovieClipPoolHelper blockPoolHelper;

    MovieClip fetterMC;
    MovieClipPoolHelper fetterPoolHelper;

    MovieClip quicksandMC;
    MovieClipPoolHelper quicksandPoolHelper;

    public CellView ()
    {

    }

    private void Start ()
    {

    }

    public void Load ( CellData cell, Transform backLayer, Transform frontLayer, Transform highFrontLayer )
    {
        this.cell = cell;
        this.backLayer = backLayer;
        this.frontLayer = frontLayer;
        this.highFrontLayer = highFrontLayer;

        // Each Add call below reparents the cell again, so the last element added decides the
        // layer. A cell with both a block and a portal ends up under backLayer, because AddPortal
        // runs after AddBlock.
        transform.parent = backLayer;

        if ( cell.shell != null )
        {
            AddShell ( cell.shell, cell.shellColor );
        }

        if ( cell.block != null )
        {
            AddBlock ( cell.block );
        }

        if ( cell.hasFetter )
        {
            AddFetter ();
        }

        if ( cell.hasRuneReceiver )
        {
            AddRuneReceiver ();
        }

        if ( cell.hasQuicksand )
        {
			AddQuicksand ();
        }

		if (cell.hasPortal) 
		{
			AddPortal ();
		}

        if ( cell.hasFloor )
        {
            AddFloor ();
        }

        if ( cell.hasGenerator )
        {
            AddGenerator ();
        }
    }

    void AddShell ( CellElementLibItem shell, ColorLibItem color = null )
    {
        // Colored shells come from the content for the cell's shell color; uncolored shells come
        // from the shared cell content.
        if ( shell.isColored )
        {
            shellPoolHelper = ContentHelper.instance.GetColor ( color ).GetShell ( shell ).shell;
            shellMC = shellPoolHelper.Pop();
        }
        else
        {
            shellPoolHelper = ContentHelper.instance.cellContent.GetShell ( shell ).shell;
            shellMC = shellPoolHelper.Pop();
        }

        shellMC.transform.parent = transform;
        shellMC.GotoAndStop ( "_normal" );
        shellMC.transform.localScale = new Vector3 ( SCALE, SCALE );

        tk2dSprite innerSprite = shellMC.GetComponentInChildren <tk2dSprite> ();
        // Zeroing the inner offset makes the placement below depend only on the sprite's bounds.
        innerSprite.transform.localPosition = Vector3.zero;

        float width = innerSprite.GetBounds ().size.x * SCALE;
        float height = innerSprite.GetBounds ().size.y * SCALE;

        // Example: bounds of 100 by 80 give a width of 40, a height of 32 and a position of (-20,
        // 16, 0).
        shellMC.transform.localPosition = new Vector3 ( -width * 0.5f, height * 0.5f, 0 );

        lastShell = shell;

        transform.parent = backLayer;
    }

    void AddBlock ( CellElementLibItem block )
    {
        blockPoolHelper = ContentHelper.instance.cellContent.GetBlock ( block ).shell;
        blockMC = blockPoolHelper.Pop();

        blockMC.transform.parent = transform;
        blockMC.GotoAndStop ( "_normal" );
        blockMC.transform.localScale = new Vector3 ( SCALE, SCALE );

        tk2dSprite innerSprite = blockMC.GetComponentInChildren <tk2dSprite> ();
        innerSprite.transform.localPosition = Vector3.zero;

        float width = innerSprite.GetBounds ().size.x * SCALE;
        float height = innerSprite.GetBounds ().size.y * SCALE;

        // Uses the same placement as the shell, but at z -3, and moves the cell under frontLayer.
        blockMC.transform.localPosition = new Vector3 ( -width * 0.5f, height * 0.5f, -3 );

        lastBlock = block;

        transform.parent = frontLayer;
    }

    void AddFetter ()
    {
        fetterPoolHelper = ContentHelper.instance.cellContent.fetterShell;
        fetterMC = fetterPoolHelper.Pop();

        fetterMC.transform.parent = transform;
        fetterMC.GotoAndStop ( "_normal" );
        fetterMC.transform.localScale = new Vector3 ( SCALE, SCALE );

        tk2dSprite innerSprite = fetterMC.GetComponentInChildren <tk2dSprite> ();
        innerSprite.transform.localPosition = Vector3.zero;

        float width = innerSprite.GetBounds ().size.x * SCALE;
        float height = innerSprite.GetBounds ().size.y * SCALE;

        // At z -11, the fetter has the lowest z of the cell elements placed here.
        fetterMC.transform.localPosition = new Vector3 ( -width * 0.5f, height * 0.5f, -11 );

        transform.parent = frontLayer;
    }

    void AddRuneReceiver ()
    {
        GameObject runePrefab = ContentHelper.instance.cellContent.GetRuneReceiver ();

        // Instantiated rather than pooled and not kept in a field, so Cleanup leaves it under the
        // cell.
        GameObject child = (GameObject) Instantiate ( runePrefab );
        child.transform.parent = transform;

        tk2dSprite sprite = child.GetComponentInChildren <tk2dSprite> ();
        sprite.SetSprite ( "ico_arrow_down_item" );
        sprite.MakePixelPerfect ();

        sprite.transform.localPosition = Vector3.zero;

        float height = sprite.GetBounds ().size.y;
        // The sprite is set to its pixel-perfect size without the 0.4 scale, and its y is minus
        // half the cell height plus half the sprite's height.
        child.transform.localPosition = new Vector3 ( 0, -PlayPanel.CELL_HEIGHT * 0.5f + height * 0.5f, -2 );

        transform.parent = highFrontLayer;
    }

    void AddFloor ()
    {
        GameObject floorPrefab = ContentHelper.instance.cellContent.GetFloor ();

        GameObject child = (GameObject) Instantiate ( floorPrefab );
        child.transform.parent = transform;

        tk2dSprite sprite = child.GetComponentInChildren <tk2dSprite> ();
        sprite.SetSprite ( "tile_foot" );
        sprite.MakePixelPerfect ();

        sprite.transform.localPosition = Vector3.zero;

        float height = sprite.GetBounds ().size.y;
        // Half the sprite's height is subtracted here rather than added, so the floor sits below
        // the cell's lower edge.
        child.transform.localPosition = new Vector3 ( 0, -PlayPanel.CELL_HEIGHT * 0.5f - height * 0.5f, -3 );

        transform.parent = highFrontLayer;
    }

    void AddGenerator ()
    {
        // The generator clip is held only in this local, so Cleanup does not return it to its
        // pool.
        MovieClip generatorMC = ContentHelper.instance.cellContent.gemGenerator.Pop ();

        generatorMC.transform.parent = transform;
        generatorMC.GotoAndStop ( "_normal" );
        generatorMC.transform.localScale = new Vector3 ( SCALE, SCALE );

        tk2dSprite innerSprite = generatorMC.GetComponentInChildren <tk2dSprite> ();
        innerSprite.transform.localPosition = Vector3.zero;

        float width = innerSprite.GetBounds ().size.x * SCALE;
        // Centered horizontally by half the scaled width; y is fixed at half the cell height
        // rather than taken from the sprite.
        generatorMC.transform.localPosition = new Vector3 ( -width * 0.5f, PlayPanel.CELL_HEIGHT * 0.5f, -3 );

        transform.parent = highFrontLayer;
    }

    void AddQuicksand ()
    {
        quicksandPoolHelper = ContentHelper.instance.cellContent.quicksandShell;
        quicksandMC = quicksandPoolHelper.Pop ();

        quicksandMC.transform.parent = transform;
        Action callback = delegate ()
        {
            quicksandMC.GotoAndStop ( "_normal" );
        };
        // Plays _born through to _normal, and the callback then holds the clip on _normal.
        quicksandMC.Play ( "_born", "_normal", callback );
        quicksandMC.transform.localScale = new Vector3 ( SCALE, SCALE );

        float width = PlayPanel.CELL_WIDTH;
        float height = PlayPanel.CELL_HEIGHT;

        // Placed from the full cell size rather than from sprite bounds, so every quicksand clip
        // gets the same offset.
        quicksandMC.transform.localPosition = new Vector3 ( -width * 0.5f, height * 0.5f, -2 );

        transform.parent = frontLayer;
    }

	void AddPortal()
	{
		CellContent content = ContentHelper.instance.cellContent;

		// An input portal takes priority over a color converter, which takes priority over a plain
		// output. The clip is only local, so Cleanup does not return it.
		MovieClip mc = cell.hasPortalInput 				?  content.inputPortal.Pop()
					 : cell.hasPortalColorConverter 	?  content.outputColorConverterPortal.Pop()
					 : 									   content.outputPortal.Pop();

		mc.transform.parent = transform;
		mc.GotoAndStop ("_normal");
		mc.transform.localScale = new Vector3 (SCALE, SCALE);

		// width is the cell width times 0.4, not half of it, while height is half the cell height.
		float width = PlayPanel.CELL_WIDTH * SCALE;
		float height = PlayPanel.CELL_HEIGHT * 0.5f;

		// Input portals sit at minus half the cell height plus 1; converter and output portals
		// share one offset at half the cell height minus 5.
		Vector3 portalOffset = cell.hasPortalInput 		?  new Vector3 (-width -2, -height + 1, -1)
						     :	cell.hasPortalColorConverter ?   new Vector3 (-width -2, height - 5, -1)
							                        :     new Vector3 (-width -2, height - 5, -1);

		mc.transform.localPosition = portalOffset;
		mc.Play ();

		transform.parent = backLayer;
	}

    public void TransformShell ( Action<MovieClip, MovieClip, Action> showPartsFunc )
    {
        if ( lastShell != null )
        {
            ShellContent lastContent;
            if ( lastShell.isColored )
            {
                // The pool is looked up with cell.shellColor as it stands at call time.
                lastContent = ContentHelper.instance.GetColor ( cell.shellColor ).GetShell ( lastShell );
            }
            else
            {
                lastContent = ContentHelper.instance.cellContent.GetShell ( lastShell );
            }
            lastContent.shell.Push ( shellMC );
            shellMC = null;
            lastShell = null;

            MovieClip partsFront = lastContent.partsFront.Pop();
            partsFront.transform.localScale = new Vector3 ( SCALE, SCALE );
            // partsFront is not parented here. Its position is in the space of the cell's parent
            // layer, shifted by half a cell at z -5. The caller's showPartsFunc receives it with a
            // callback that pushes it back to its pool.
            partsFront.transform.localPosition = transform.localPosition + new Vector3 ( -PlayPanel.CELL_WIDTH * 0.5f, PlayPanel.CELL_HEIGHT * 0.5f, -5 );
            Action callback = delegate ()
            {
                lastContent.partsFront.Push ( partsFront );
            };

            showPartsFunc ( partsFront, null, callback );
        }

        // Call this after CellData is updated; a null cell.shell leaves the cell with no shell.
        if ( cell.shell != null )
        {
            AddShell ( cell.shell, cell.shellColor );
        }
    }

    public void TransformBlock ( Action<MovieClip, MovieClip, Action> showPartsFunc )
    {
        if ( lastBlock != null )
        {
            ShellContent lastContent = ContentHelper.instance.cellContent.GetBlock ( lastBlock );
            lastContent.shell.Push ( blockMC );
            blockMC = null;
            lastBlock = null;

            MovieClip partsFront = lastContent.partsFront.Pop();
            partsFront.transform.localScale = new Vector3 ( SCALE, SCALE );
            // Block parts go at the cell's own position, without the half-cell shift used in
            // TransformShell.
            partsFront.transform.localPosition = transform.localPosition + new Vector3 ( 0, 0, -5 );
            Action callback = delegate ()
            {
                lastContent.partsFront.Push ( partsFront );
            };

            showPartsFunc ( partsFront, null, callback );
        }

        if ( cell.block != null )
        {
            AddBlock ( cell.block );
        }
    }

    public void BlowFetter ( Action<MovieClip, MovieClip, Action> showPartsFunc  )
    {
        // Expects a fetter to be drawn. The field is cleared so Cleanup does not push this clip
        // again.
        ContentHelper.instance.cellContent.fetterShell.Push ( fetterMC );
        fetterMC = null;

        MovieClip partsFront = ContentHelper.instance.cellContent.fetterPartsFront.Pop ();
        partsFront.transform.localScale = new Vector3 ( SCALE, SCALE );
        partsFront.transform.localPosition = transform.localPosition + new Vector3 ( 0, 0, -5);
        Action callback = delegate ()
        {
            ContentHelper.instance.cellContent.fetterPartsFront.Push ( partsFront );
        };

        showPartsFunc ( partsFront, null, callback );
    }

    /// <summary>
    /// The clip goes back to its pool only after the "_dead" animation finishes; quicksand shown
    /// meanwhile keeps its own clip.
    /// </summary>
    public void DeleteQuicksand ()
    {
        // Captures the current clip so the callback returns that clip even if the field changes
        // first.
        MovieClip mc = quicksandMC;
        Action callback = delegate ()
        {
            quicksandPoolHelper.Push ( mc );
            // Clears the field only when it still points at the clip that just died.
            if ( quicksandMC == mc )
            {
                quicksandMC = null;
            }
        };

        quicksandMC.Play ( "_dead", string.Empty, callback );
    }

    public void ShowQuicksand ( Action callback )
    {
        AddQuicksand ();

        if ( callback != null )
        {
            // Runs right after AddQuicksand starts the _born animation, not when that animation
            // ends.
            callback ();
        }
    }

    public void Cleanup ()
    {
        if ( shellMC != null )
        {
            shellPoolHelper.Push ( shellMC );
        }

        if ( blockMC != null )
        {
            blockPoolHelper.Push ( blockMC );
        }

        if ( fetterMC != null )
        {
            fetterPoolHelper.Push ( fetterMC );
        }

        if ( quicksandMC != null )
        {
            quicksandPoolHelper.Push ( quicksandMC );
        }

        // Instantiated children and the generator and portal clips stay under the deactivated
        // object, and the clip fields are not reset.
        gameObject.SetActive ( false );
    }
}
