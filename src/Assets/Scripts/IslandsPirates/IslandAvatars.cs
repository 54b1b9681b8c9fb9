/*
 * Singleton holding inspector-assigned avatar references; its Init does nothing.
 */
using UnityEngine;

public class IslandAvatars : JellySingleton<IslandAvatars,IslandAvatars>
{
	public PlayerAvatar[] StealAvatars;
	public PlayerAvatar AttackAvatar;

	public override void Init()
	{

	}
}
