/*
 * Holds the two pooled clip helpers for one color's clew, a gem clip and a blast clip, both taken
 * from the same prefab with names that carry the color id.
 */
using UnityEngine;

public class ClewContent {
    
    public ClewContent(GameObject prefab, int id) {
        gemHelper = new MovieClipPoolHelper(prefab, "klubok_gem_" + id);
        blastHelper = new MovieClipPoolHelper(prefab, "klubok_blast_" + id);
    }

    public MovieClipPoolHelper gemHelper { get; private set; }
    public MovieClipPoolHelper blastHelper { get; private set; }

    public void Clear() {
        gemHelper.Clear();
        blastHelper.Clear();
    }
}
