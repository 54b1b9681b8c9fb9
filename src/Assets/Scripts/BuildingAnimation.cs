/*
 * Plays the build or repair effect at an island item. It moves itself and the builders two units
 * in front of the item, starts the builders, the build sound, the dust and the part particles,
 * and, for new builds only, launches the star one second later through a coroutine.
 */
using System.Collections;
using MideRel.Extensions;
using PirateKings.World;
using UnityEngine;

public class BuildingAnimation : MonoBehaviour
{
    public BuildersAnimationNew BuildersAnimation;

	public ParticleSystem DustCloud;

	public ParticleSystem BuildingParts;

	public BouncingStar Star;

	public void Play( ItemContainerBase item, bool isRepair )
	{
		this.gameObject.SetActive(true);

		if( Star != null )
		{
			// Deeper items push the star harder the other way. For example, a local z of 2 with a
			// roll of 60 gives -2 * 30 / 60 = -1. The integer Range excludes 140, so the divisor
			// runs from 30 to 139.
			Star.VelocityX = -item.transform.localPosition.z * 30f / UnityEngine.Random.Range(30, 140);
			Star.VelocityZ = (item.ItemType == IslandItemType.Ships) ? -0.02f : 0.02f;
		}
		transform.transform.position = item.transform.position + Vector3.forward * 2;
		BuildersAnimation.transform.position = item.transform.position + Vector3.forward * 2;

        this.BuildersAnimation.Play(item);
        
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopBuild);

		// The dust is lifted by half the distance from the sprite's centre to its top, plus one
		// unit toward the camera.
		this.DustCloud.transform.localPosition = Vector3.up * (item.Sprite.GetBounds().max.y - item.Sprite.GetBounds().center.y) / 2f + Vector3.forward;
		this.DustCloud.Play();

		this.BuildingParts.transform.localPosition = DustCloud.transform.localPosition;
		this.BuildingParts.Play();

		if( isRepair == false && Star != null)
			MideRel.JellyServiceLocator.CoroutineService.StartCoroutine(this.PlayStarAnimation());
	}

	/// <summary>
	/// The one second delay lets the dust show before the star appears.
	/// </summary>
	public IEnumerator PlayStarAnimation()
	{
		yield return new WaitForSeconds(1f);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar);
		this.Star.PlayAnimation();
	}
}
