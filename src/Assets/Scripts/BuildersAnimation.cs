/*
 * Shows a randomly chosen builder clip at random spots over an item, repeats this a set number of
 * times, then hides itself. Play works out a placement area from the item's sprite bounds and the
 * builder sprite size, activates the object and schedules PlayBuildAnimation every
 * OnePirateAnimationTime seconds, starting after 0.1 seconds. Each tick picks a clip id different
 * from the last one, plays it and places it, until the loop count reaches NumberOfLoops. Then the
 * repeat is cancelled and the object is deactivated.
 */
using UnityEngine;

public class BuildersAnimation : MonoBehaviour
{
	private static readonly Vector3 FLIPPED_VECTOR3_ONE = new Vector3(-1,1,1);

	public int NumberOfAnimations = 3;

	public float OnePirateAnimationTime = 0.5f;

	public int NumberOfLoops = 5;

	/// <summary>
	/// -1 matches no clip id, so the first pick is never rerolled.
	/// </summary>
	private int _currentPirateID = -1;

	private tk2dSpriteAnimator _animator;
	private int _currentLoop;
	/// <summary>
	/// Only the max corner of the builder sprite's bounds is kept, and its x and y offset the
	/// item's edges.
	/// </summary>
	private Vector3 builderSpriteSize;
	private ItemContainerBase _currentItem;
	private Vector3 _itemTopLeft;
	private Vector3 _itemBotRight;
	private bool _initialized;

	private void Start()
	{
		this.Initialize();
	}

	/// <summary>
	/// Guarded so it runs once, whether from Start or from Play. It leaves the object stopped and
	/// inactive until Play reactivates it.
	/// </summary>
	private void Initialize()
	{
		if( _initialized )
			return;

		_initialized = true;

		this._animator = this.GetComponent<tk2dSpriteAnimator>();
        this.builderSpriteSize = this._animator.Sprite.GetBounds().max;
		this.StopAnimation();
	}

	private void StopAnimation()
	{
		this._animator.Stop();
		this.gameObject.SetActive(false);
	}
    
	public void Play(ItemContainerBase item)
	{
		this.Initialize();

        this._currentLoop = 0;
        this._currentItem = item;
        this._itemTopLeft = Vector3.up * (this._currentItem.Sprite.GetBounds().max.y - this.builderSpriteSize.y) + 
			Vector3.left * (this._currentItem.Sprite.GetBounds().min.x + this.builderSpriteSize.x);
        // This corner's y stays 0, so the vertical range in LocatePirateAnimation runs between
        // half of _itemTopLeft.y and 0.
        this._itemBotRight = Vector3.left * (this._currentItem.Sprite.GetBounds().max.x - this.builderSpriteSize.x);
        
		this.gameObject.SetActive(true);
		this.InvokeRepeating("PlayBuildAnimation", 0.1f, this.OnePirateAnimationTime);
	}

	private void PlayBuildAnimation()
	{
		// Checked before playing, so NumberOfLoops clips play and the following tick cancels and
		// hides.
		if (this._currentLoop == this.NumberOfLoops)
		{
			this.CancelInvoke("PlayBuildAnimation");
			this.StopAnimation();
			return;
		}

		int randomPirateID = this.ReturnRandomPirateID();

		// Rerolls until the id differs from the last one. With a single animation the repeat is
		// allowed, since no other id exists.
		while (this.NumberOfAnimations > 1 && randomPirateID == this._currentPirateID)
		{
			randomPirateID = this.ReturnRandomPirateID();
		}

		this._currentPirateID = randomPirateID;

		this._animator.Play(this._animator.GetClipById(this._currentPirateID));

		this.LocatePirateAnimation();
		this._currentLoop++;
	}

	private void LocatePirateAnimation()
	{
		float randomX = UnityEngine.Random.Range(this._itemTopLeft.x, this._itemBotRight.x);
		float randomY = UnityEngine.Random.Range(this._itemTopLeft.y / 2, this._itemBotRight.y);
		// For an x range of -2 to 4 the midpoint is 1, so x = 3 counts as the right side.
		bool isOnRightSide = randomX > (this._itemTopLeft.x + this._itemBotRight.x) / 2;
		
		this._animator.transform.localScale = isOnRightSide ? 
			Vector3.one : FLIPPED_VECTOR3_ONE; //default has bucket on left side

		this._animator.transform.localPosition = new Vector3(
			randomX, 
			randomY, 
			0);

		// The int overload gives 0 to 29 degrees, and the sign mirrors the tilt to match the side.
		this._animator.transform.rotation = Quaternion.Euler(0, 0, 
			UnityEngine.Random.Range(0, 30) * (isOnRightSide ? 1 : -1) );
	}

	private int ReturnRandomPirateID()
	{
		// The upper bound is exclusive, so ids run from 0 to NumberOfAnimations - 1.
		return UnityEngine.Random.Range(0, this.NumberOfAnimations);
	}
}
