// Stand-in for ex2D: exBitmapFont, a bitmap font asset; its art is missing.
using UnityEngine;

public class exBitmapFont : ScriptableObject
{
}
