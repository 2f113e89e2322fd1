/*
 * Wraps the pooled clip helper for one color's gem, which callers can prefill with Preload or
 * empty with Clear.
 */
using UnityEngine;

public class GemContent {
    
    public GemContent(GameObject prefab, int id) {
        gemHelper = new MovieClipPoolHelper(prefab, "gem_" + id);
    }

    public MovieClipPoolHelper gemHelper { get; private set; }

    public void Preload(int count) {
        gemHelper.Fill(count);
    }

    public void Clear() {
        gemHelper.Clear();
    }

}
