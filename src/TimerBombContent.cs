/*
 * Holds the pool of timer-bomb clips for one numeric id, named from that id.
 */
using UnityEngine;

public class TimerBombContent
{
    public TimerBombContent ( GameObject prefab, int id )
    {
        timerbomb = new MovieClipPoolHelper ( prefab, "bomb_" + id );
    }

    public MovieClipPoolHelper timerbomb { get; private set; }

    public void Clear ()
    {
        timerbomb.Clear ();
    }
}
