// Stand-in for the 2D Toolkit sprite plug-in's sprite-from-texture component: named by the
// game's code only as a type; it draws nothing.
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
}
