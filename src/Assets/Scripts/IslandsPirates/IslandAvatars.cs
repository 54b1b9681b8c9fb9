using UnityEngine;

public class IslandAvatars : MideRel.JellySingleton<IslandAvatars,IslandAvatars>
{
	public PlayerAvatar[] StealAvatars;
	public PlayerAvatar AttackAvatar;

	public override void Init()
	{

	}
}
