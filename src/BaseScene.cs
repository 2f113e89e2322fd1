using UnityEngine;

/// <summary>
/// Root of a scene prefab; the scene manager's current scene while it lives.
/// </summary>
public class BaseScene : MonoBehaviour
{
	protected virtual void Awake()
	{
		GlobalSceneManager.instance.currentScene = this;
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}
}
