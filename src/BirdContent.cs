using UnityEngine;

/// <summary>
/// Pooled bird art for one colour, both the bird gem and the boom it flies off in.
/// </summary>
public class BirdContent {
    
    public BirdContent(GameObject prefab, int id) {
        bird = new MovieClipPoolHelper(prefab, "bird_" + id);
        boom = new MovieClipPoolHelper(prefab, "bird_boom_" + id);
    }

    public MovieClipPoolHelper bird { get; private set; }
    public MovieClipPoolHelper boom { get; private set; }

    public void Clear() {
        bird.Clear();
        boom.Clear();
    }
}
