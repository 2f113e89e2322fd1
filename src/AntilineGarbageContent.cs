using UnityEngine;

/// <summary>
/// One pool of antiline-garbage clips from the gems prefab, shared by every colour.
/// </summary>
public class AntilineGarbageContent
{
    public AntilineGarbageContent ()
    {
        GameObject prefab = Resources.Load <GameObject> ( "Gems/gems" );

        antilineGarbageHelper = new MovieClipPoolHelper ( prefab, "antiline_garbage" );
    }

    public MovieClipPoolHelper antilineGarbageHelper { get; private set; }

    public void Clear ()
    {
        antilineGarbageHelper.Clear ();
    }
}
