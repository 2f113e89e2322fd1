// Stand-in for the 2D Toolkit sprite plug-in's sprite collection: named by the game's code only
// as a type; no art is held.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
