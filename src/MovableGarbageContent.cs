using UnityEngine;

/// <summary>
/// One pool of movable-garbage clips from the gems prefab, shared by every colour.
/// </summary>
public class MovableGarbageContent
{
    public MovableGarbageContent ()
    {
        GameObject prefab = Resources.Load <GameObject> ( "Gems/gems" );

        movableGarbageHelper = new MovieClipPoolHelper ( prefab, "movable_garbage" );
    }

    public MovieClipPoolHelper movableGarbageHelper { get; private set; }

    public void Clear ()
    {
        movableGarbageHelper.Clear ();
    }
}
