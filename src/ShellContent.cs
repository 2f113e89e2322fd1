/*
 * Keeps two pools for one shell kind from the same prefab: one for the shell itself and one for
 * its broken parts. Clear empties both.
 */
using UnityEngine;

public class ShellContent
{
    public ShellContent ( GameObject prefab, string id )
    {
        shell      = new MovieClipPoolHelper ( prefab, "shell_"       + id );
        partsFront = new MovieClipPoolHelper ( prefab, "parts_front_" + id );
    }

    public MovieClipPoolHelper shell      { get; private set; }
    public MovieClipPoolHelper partsFront { get; private set; }

    public void Clear ()
    {
        shell.     Clear ();
        partsFront.Clear ();
    }
}
