/*
 * Holds the pool of clips for one rune, named from the id.
 */
using UnityEngine;

public class RuneContent
{
    public RuneContent ( GameObject prefab, string id )
    {
        runeHelper = new MovieClipPoolHelper ( prefab, "rune_" + id );
    }

    public MovieClipPoolHelper runeHelper { get; private set; }

    public void Clear ()
    {
        runeHelper.Clear ();
    }
}
