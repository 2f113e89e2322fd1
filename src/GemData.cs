/*
 * Holds the mutable state of one gem: its kind as libItem, color, line direction, blast radius,
 * owning cell, fall speed, lock counters and timer countdown. The Load methods give a fresh gem
 * its kind, Transform changes the kind during play, and RestoreFromSave copies back the fields a
 * GemDataSaver captured. Each Load method sets only the fields it names, so a reused object keeps
 * the rest.
 */
using UnityEngine;

public class GemData
{
    public bool isPregenerated = true;
    private GemLibrary gemLibrary;
    public bool denyScore;

    public GemData () 
	{
        this.gemLibrary = GemLibrary.instance;
    }
    
    public GemLibItem libItem { get; private set; }
    public ColorLibItem color { get; private set; }
    public bool isVertical { get; private set; }
    public int blowRadius { get; private set; }
    public CellData cell { get; set; }
    public bool isFixed { get; set; }
    public float fallSpeed { get; set; }
    public int lastTransformTimeStamp { get; private set; }
    public bool containsExtraTime { get; private set; }

    // lock state
    int hitLockCount;
    int colorLockCount;
    int cellLockCount;

    public int turnsTillExplosion;

    public bool skipNextturnsTillExplosionUpdate = false;
    public bool isExploaded = false;

    public void LoadSimple(ColorLibItem color, bool containsExtraTime = false) {
        libItem = gemLibrary.simpleItem;
        this.color = color;
        this.containsExtraTime = containsExtraTime;
    }

    public void LoadMovableGarbage()
    {
        libItem = gemLibrary.movableGarbage;
        color = null;
    }

    public void LoadAntilineGarbage()
    {
        libItem = gemLibrary.antilineGarbage;
        color = null;
    }

    public void LoadBird(ColorLibItem color)
    {
        libItem = gemLibrary.birdItem;
        this.color = color;
    }

    public void LoadTimerBomb(ColorLibItem color)
    {
        libItem = gemLibrary.timerBombItem;
        this.color = color;
    }

    /// <summary>
    /// A gem value of 0 means a simple gem. Color is set only for colored kinds, isVertical is true
    /// only when isVerticalLine is 2, and bombs get radius 1.
    /// </summary>
    public void LoadFromCustomFillStruct( CustomFillColorStruct customFillStruct )
    {
        if( customFillStruct.gem != 0 )
        {
            libItem = GemLibrary.instance.GetItem( customFillStruct.gem );
        }
        else
        {
            libItem = gemLibrary.simpleItem;
        }

        if( libItem.isColored )
        {
            color = ColorLibrary.instance.GetItem( customFillStruct.color );
        }
        if( libItem == gemLibrary.lineItem )
        {
            isVertical = (customFillStruct.isVerticalLine == 2);
        }
        if( libItem == gemLibrary.bombItem )
        {
            blowRadius = 1;
        }
    }

    /// <summary>
    /// Unlike Transform to a color bomb, this leaves color unchanged.
    /// </summary>
    public void LoadColorBomb() {
        libItem = gemLibrary.colorBombItem;
    }

    public void LoadRune(GemLibItem runeGemLibItem)
    {
        libItem = runeGemLibItem;
    }

	public void LoadCoin()
	{
		libItem = gemLibrary.coinItem;
	}

	public void LoadClew(ColorLibItem color)
	{
		libItem = gemLibrary.clewItem;
		this.color = color;
	}

    /// <summary>
    /// Swaps only the two gems' cell references; the cells' own references to their gems are not
    /// changed here.
    /// </summary>
    public void SwapCellWith( GemData other )
    {
        CellData otherCell = other.cell;
        other.cell = this.cell;
        this.cell = otherCell;
    }

    /// <summary>
    /// Stamps the time of the change and sets isVertical to the argument, which is false by
    /// default. Color is cleared only for a color bomb, and a bomb gets radius 1 while other kinds
    /// keep their radius.
    /// </summary>
    public void Transform( GemLibItem targetlibItem, bool isVertical = false ) {
        lastTransformTimeStamp = PFExtensions.PFExtension.GetTimestamp();
        libItem = targetlibItem;
        this.isVertical = isVertical;
        if( targetlibItem == gemLibrary.colorBombItem ) {
            color = null;
        }
        if( targetlibItem == gemLibrary.bombItem ) {
            blowRadius = 1;
        }
    }

    public void ChangeColor( ColorLibItem color ) {
        this.color = color;
    }


    #region gem state
    /// <summary>
    /// Locks are counters, so two AddHitLock calls need two RemoveHitLock calls before isHitLocked
    /// turns false; color and cell locks work the same way.
    /// </summary>
    public void AddHitLock() {
        hitLockCount++;
    }

    public void RemoveHitLock() {
        hitLockCount--;
    }

    public bool isHitLocked {
        get {
            return hitLockCount > 0;
        }
    }

    public void AddColorLock() {
        colorLockCount++;
    }

    public void RemoveColorLock() {
        colorLockCount--;
    }

    public bool isColorLocked {
        get {
            return colorLockCount > 0;
        }
    }

    public void AddCellLock() {
        cellLockCount++;
    }

    public void RemoveCellLock() {
        cellLockCount--;
    }

    public bool isCellLocked {
        get {
            return cellLockCount > 0;
        }
    }
    #endregion

    /// <summary>
    /// Sets the radius to 2 whatever it was before, so calling it twice does not grow it further.
    /// </summary>
    public void ExtendBlowRadius() {
        blowRadius = 2;
    }

    /// <summary>
    /// Lock counters, flags, radius and countdown keep their values.
    /// </summary>
    public void Cleanup() {
        libItem = null;
        color = null;
        cell = null;
    }

    /// <summary>
    /// Lock counters, fallSpeed, containsExtraTime and the boolean flags are not restored.
    /// </summary>
    public void RestoreFromSave(GemDataSaver savedGem)
    {
        libItem = savedGem.libItem;
        cell = savedGem.cell;
        color = savedGem.color;
        isVertical = savedGem.isVertical;
        blowRadius = savedGem.blowRadius;
        turnsTillExplosion = savedGem.turnsTillExplotion;
    }
}
