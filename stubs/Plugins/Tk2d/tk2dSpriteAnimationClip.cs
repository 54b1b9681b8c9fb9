// Stand-in for 2D Toolkit: tk2dSpriteAnimationClip, a named run of a sprite's frames; its frames are art that is missing.
using System;

[Serializable]
public class tk2dSpriteAnimationClip
{
	public string name = "";
}
