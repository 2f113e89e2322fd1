/*
 * Gathers the pools of shared effect clips. Most are built from the effects prefab and a few from
 * the gems prefab. Preload fills most of them to fixed counts, and Clear empties every one. The
 * extraTime and timerBomb prefabs are loaded on each access instead of being pooled.
 */
using UnityEngine;

public class SpecialEffectsContent
{
    private GameObject prefab;

    public SpecialEffectsContent ()
    {
        // Must be loaded before the Init calls, which build their pools from this field.
        prefab = Resources.Load <GameObject> ( "SpecialEffects/effects" );

        InitBoom ();
        InitBomb ();
        InitLine ();
        InitColorBomb ();
        InitBoosts ();
    }

    public MovieClipPoolHelper boom       { get; private set; }
    public MovieClipPoolHelper explosion  { get; private set; }

    public MovieClipPoolHelper bombFront   { get; private set; }
    public MovieClipPoolHelper bombBoom    { get; private set; }
    public MovieClipPoolHelper bombBigBoom { get; private set; }

    public MovieClipPoolHelper timerBombBoom { get; private set; }

    public MovieClipPoolHelper lineFront { get; private set; }
    public MovieClipPoolHelper lineBoom1 { get; private set; }
    public MovieClipPoolHelper lineOver1 { get; private set; }
    public MovieClipPoolHelper lineBoom3 { get; private set; }
    public MovieClipPoolHelper lineOver3 { get; private set; }

    public MovieClipPoolHelper colorBombToken { get; private set; }
    public MovieClipPoolHelper colorBombBlast { get; private set; }

    public MovieClipPoolHelper boostWhipHit { get; private set; }
    public MovieClipPoolHelper boostPawHand { get; private set; }

    public MovieClipPoolHelper boostCoinGem   { get; private set; }
    public MovieClipPoolHelper boostCoinBlast { get; private set; }

    private void InitBoom ()
    {
        // boom, explosion and the color bomb pools come from the gems prefab, not the effects
        // prefab.
        GameObject gemsPrefab = Resources.Load <GameObject> ( "Gems/gems" );

        boom      = new MovieClipPoolHelper ( gemsPrefab, "boom" );
        explosion = new MovieClipPoolHelper ( gemsPrefab, "explosion" );

        timerBombBoom = new MovieClipPoolHelper ( prefab, "boom_bomb" );

    }

    private void InitBomb ()
    {
        bombFront   = new MovieClipPoolHelper ( prefab, "bomb_front" );
        bombBoom    = new MovieClipPoolHelper ( prefab, "bomb_boom" );
        bombBigBoom = new MovieClipPoolHelper ( prefab, "bomb_big_boom" );
    }

    private void InitLine ()
    {
        lineFront = new MovieClipPoolHelper ( prefab, "polosatik_front" );
        lineBoom1 = new MovieClipPoolHelper ( prefab, "polosatik_boom1" );
        lineOver1 = new MovieClipPoolHelper ( prefab, "polosatik_over1" );
        lineBoom3 = new MovieClipPoolHelper ( prefab, "polosatik_boom3" );
        lineOver3 = new MovieClipPoolHelper ( prefab, "polosatik_over3" );
    }

    public GameObject extraTime
    {
        // Calls Resources.Load on every get; the result is not cached.
        get { return Resources.Load <GameObject> ( "SpecialEffects/extraTime/ExtraTime" ); }
    }

    public GameObject timerBomb
    {
        get { return Resources.Load <GameObject> ( "SpecialEffects/timerBomb/timerBomb" ); }
    }

    private void InitColorBomb ()
    {
        GameObject gemsPrefab = Resources.Load <GameObject> ( "Gems/gems" );

        colorBombToken = new MovieClipPoolHelper ( gemsPrefab, "token_gem" );
        colorBombBlast = new MovieClipPoolHelper ( gemsPrefab, "token_blast" );

    }

    private void InitBoosts ()
    {
        boostWhipHit = new MovieClipPoolHelper ( prefab, "lasso" );
        boostPawHand = new MovieClipPoolHelper ( prefab, "hand" );

        boostCoinGem   = new MovieClipPoolHelper ( prefab, "coin_gem" );
        boostCoinBlast = new MovieClipPoolHelper ( prefab, "coin_blast" );
    }

    public void Preload ()
    {
        // Fills all 16 pools except lineFront, whose clips are created only on demand.
        boom.      Fill ( 50 );
        explosion. Fill ( 10 );
        bombFront.  Fill ( 5 );
        bombBoom.   Fill ( 5 );
        bombBigBoom.Fill ( 3 );

        timerBombBoom.Fill ( 3 );

        lineOver1.Fill ( 5 );
        lineBoom1.Fill ( 5 );
        lineOver3.Fill ( 1 );
        lineBoom3.Fill ( 1 );

        colorBombToken.Fill ( 5 );
        colorBombBlast.Fill ( 50 );

        boostWhipHit.Fill ( 1 );
        boostPawHand.Fill ( 1 );

        boostCoinGem.  Fill ( 1 );
        boostCoinBlast.Fill ( 1 );
    }

    public void Clear ()
    {
        // Clears all 17 pools, lineFront included.
        boom.      Clear ();
        explosion. Clear ();
        bombFront.  Clear ();
        bombBoom.   Clear ();
        bombBigBoom.Clear ();

        timerBombBoom.Clear();

        lineFront.Clear ();
        lineBoom1.Clear ();
        lineOver1.Clear ();
        lineBoom3.Clear ();
        lineOver3.Clear ();

        colorBombToken.Clear ();
        colorBombBlast.Clear ();

        boostWhipHit.Clear ();
        boostPawHand.Clear ();

        boostCoinGem.  Clear ();
        boostCoinBlast.Clear ();
    }
}
