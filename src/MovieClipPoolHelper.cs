using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of the clips of one symbol, made by the MovieClipController on a content prefab. Pop gives an
/// active clip, a pooled one when the pool holds any; the caller parents and places it. Push takes it
/// back deactivated and at the scene root, so it outlives the object it was shown in.
/// </summary>
public class MovieClipPoolHelper
{
    /// <summary>
    /// Depth and layer passed to the controller for every pooled clip; callers place clips
    /// themselves.
    /// </summary>
    const int DEPTH = 1;
    const string LAYER_NAME = "Default";

    private MovieClipController controller;
    private string symbol;

    private List<MovieClip> pool = new List<MovieClip> ();

    /// <summary>
    /// Every clip this pool made. Push ignores any other clip, so a clip handed to the wrong pool
    /// (as the colour-bomb states do) is never given out by two pools.
    /// </summary>
    private HashSet<MovieClip> made = new HashSet<MovieClip> ();

    public MovieClipPoolHelper ( GameObject prefab, string symbol )
    {
        controller = prefab.GetComponent <MovieClipController> ();
        this.symbol = symbol;
    }

    /// <summary>
    /// The last pushed clip, or a new one when the pool is empty. Clips destroyed while in the pool
    /// are dropped.
    /// </summary>
    public MovieClip Pop ()
    {
        MovieClip mc = null;
        while ( mc == null && pool.Count > 0 )
        {
            mc = pool [ pool.Count - 1 ];
            pool.RemoveAt ( pool.Count - 1 );
            if ( mc == null )
            {
                made.Remove ( mc );
            }
        }

        if ( mc == null )
        {
            mc = Make ();
        }

        mc.gameObject.SetActive ( true );
        return mc;
    }

    /// <summary>
    /// A clip already in the pool, destroyed, or made by another pool is left as it is.
    /// </summary>
    public void Push ( MovieClip mc )
    {
        if ( mc == null || !made.Contains ( mc ) || pool.Contains ( mc ) )
        {
            return;
        }

        mc.gameObject.SetActive ( false );
        mc.transform.parent = null;
        pool.Add ( mc );
    }

    /// <summary>
    /// Makes clips until the pool holds count of them.
    /// </summary>
    public void Fill ( int count )
    {
        while ( pool.Count < count )
        {
            MovieClip mc = Make ();
            mc.gameObject.SetActive ( false );
            pool.Add ( mc );
        }
    }

    /// <summary>
    /// Destroys the clips the pool holds. Clips given out stay with their users and may be pushed
    /// back later.
    /// </summary>
    public void Clear ()
    {
        foreach ( MovieClip mc in pool )
        {
            made.Remove ( mc );
            if ( mc != null )
            {
                Object.Destroy ( mc.gameObject );
            }
        }
        pool.Clear ();
    }

    private MovieClip Make ()
    {
        MovieClip mc = controller.GetMovieClip ( symbol, DEPTH, LAYER_NAME );
        // The pools belong to ContentHelper, which lasts across scenes; so do their clips.
        Object.DontDestroyOnLoad ( mc.gameObject );
        made.Add ( mc );
        return mc;
    }
}
