/*
 * Bounces a star inside the box set by Min and Max, reflecting its velocity at each edge and
 * applying friction and gravity every frame, and later hands it to the GUI as a flying star.
 * PlayAnimation resets the position and velocities, enables Update and schedules StopAnimation
 * after MaxAnimationTime. StopAnimation freezes the star and schedules CollectStar three seconds
 * later, unless a click collects it first. Remove cancels both pending invokes and hides the
 * object, and _canCollectStar makes collection happen once per play. IsGUIStar switches all
 * movement to local space, and world stars are scaled by their distance to the camera.
 */
using UnityEngine;

public class BouncingStar : MonoBehaviour
{
	public bool IsGUIStar;

	public Vector2 Max = new Vector2( 12.0f, 50.0f );

	public Vector2 Min = new Vector2( -12.0f, 4.5f );

	public float MaxAnimationTime = 3.0f;

	public int MaxCameraDistance = 60;

	public float MaxStarSize = 1.25f;

	public int MinCameraDistance = 30;

	public float MinStarSize = 0.9f;

	public float VelocityMultiplier = 1.0f;

	public float VelocityX = 0.05f;

	public float VelocityY = 0.55f;

	public float VelocityZ = 0.0100f;

	/// <summary>
	/// Set in PlayAnimation and cleared in Remove, so a click and the delayed invoke cannot both
	/// reward the same star.
	/// </summary>
	private bool _canCollectStar;

	public float _friction = 0.985f;

	public float _gravity = 0.0150f;

	/// <summary>
	/// The running velocities are seeded from VelocityX and VelocityY on every PlayAnimation, and
	/// the public fields stay as start values.
	/// </summary>
	private float _velocityX;

	private float _velocityY;

	private Transform _transform;

	private void Update()
	{
		// Flipping only while moving outward keeps a star that is already past a bound from
		// flipping again every frame and sticking there.
		if ( this.Position.x <= this.Min.x && this._velocityX < 0.0f )
		{
			this._velocityX = -this._velocityX;
		}

		if ( this.Position.x >= this.Max.x && this._velocityX > 0.0f )
		{
			this._velocityX = -this._velocityX;
		}

		if ( this.Position.y <= this.Min.y && this._velocityY < 0.0f )
		{
			this._velocityY = -this._velocityY;

			//reverse direction when hit ground with enough speed to play bounce sound
			if( this._velocityY >= 0.5f)
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StarBounce);
		}

		if ( this.Position.y >= this.Max.y && this._velocityY > 0.0f )
		{
			this._velocityY = -this._velocityY;
		}

		// Friction and gravity are applied per frame before the deltaTime scaling. For example, at
		// 0.985 the horizontal speed falls to about 0.22 of its start after 100 frames.
		this._velocityX *= this._friction;
		this._velocityY *= this._friction;
		this._velocityY -= this._gravity;

		var velocity = new Vector3(
			this._velocityX,
			this._velocityY,
			this.IsGUIStar ? 0.0f : this.VelocityZ) * this.VelocityMultiplier;

		velocity *= Time.deltaTime;

		var position = this.Position + velocity;

		// This checks one more step ahead. If that step would sink below the floor, the star is
		// pinned to Min.y and its vertical speed is damped by 0.8.
		if ( position.y + velocity.y < this.Min.y )
		{
			this._velocityY *= 0.8f;
			position.y = this.Min.y;
		}

		this.Position = position;
		// When both speeds are nearly zero, the star stops early instead of waiting for the
		// MaxAnimationTime invoke.
		if ( Mathf.Abs(this._velocityX) < 0.0010f && Mathf.Abs(this._velocityY) < 0.01f )
		{
			this.StopAnimation();
		}
	}

	/// <summary>
	/// This leaves the star resting and clickable for three seconds before it collects itself.
	/// </summary>
	private void StopAnimation()
	{
		this.enabled = false;
		this.Invoke("CollectStar", 3.0f);
	}

    private void Awake()
    {
		//Stars fall down with transparency, we need to render them after other transparent objects
		GetComponent<Renderer>().material.renderQueue += 1000;
		// Stars stay hidden until PlayAnimation shows them.
		this.gameObject.SetActive(false);

		_transform = transform;
    }

	/// <summary>
	/// Min and Max are compared in the same space this returns: local to the parent for GUI stars
	/// and world space for the others.
	/// </summary>
	private Vector3 Position
	{
		get 
        {
			if( IsGUIStar == false )
				return _transform.position;
			else
				return _transform.localPosition;
		}

		set
        {
			if( IsGUIStar == false )
				_transform.position = value;
			else
				_transform.localPosition = value;
        }
	}

	public void PlayAnimation()
	{
		// Replaying while the star is still visible first collects the earlier star and drops its
		// pending stop.
		if (this.gameObject.activeSelf)
		{
			this.CancelInvoke("StopAnimation");
			this.CollectStar();
		}

		this.gameObject.SetActive(true);

		if( IsGUIStar == false ) //world star
		{
			_transform.localPosition = new Vector3(0, 0, 0);

			float distance = Vector3.Distance(transform.position, CameraManager.Instance.transform.position);
			distance = Mathf.Clamp(distance, MinCameraDistance, MaxCameraDistance);
			// With the defaults, a distance of 45 gives delta 0.5, so the size is 0.5 * 0.35 + 0.9
			// = 1.075. Any distance under 30 clamps to the smallest size, 0.9.
			float delta = (distance-MinCameraDistance) / (MaxCameraDistance-MinCameraDistance);
			float size_factor = delta * (MaxStarSize-MinStarSize) + MinStarSize;

			transform.localScale = Vector3.one * size_factor;
		}
		else // gui star
        {
			// The star's own depth is kept so it stays in its GUI layer.
			_transform.localPosition = new Vector3(0, 0, _transform.localPosition.z);
		}

		this._velocityX = this.VelocityX;
		this._velocityY = this.VelocityY;
		this.enabled = true;
		this._canCollectStar = true;
		this.Invoke("StopAnimation", this.MaxAnimationTime);
	}

	public void StarClicked()
	{
		this.CollectStar();
	}

	/// <summary>
	/// The star is hidden first, and then the flying star goes from the star's screen point to
	/// StarWonPS. World stars are converted to a GUI point first.
	/// </summary>
	public void CollectStar()
	{
		if (_canCollectStar == false)
			return;

		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StarGain);

		this.Remove();

		Vector3 targetPos = GUIManager.Instance.StarWonPS.transform.position;
		Vector3 startPos = IsGUIStar ? _transform.position : CameraManager.WorldPointToGUIPoint(this.gameObject.transform.position);

		GUIManager.Instance.FlyingStar.Play(startPos, targetPos, IsGUIStar);
	}

	/// <summary>
	/// Remove also hides a star without any reward, and it stops every pending invoke.
	/// </summary>
	public void Remove()
	{
		this.enabled = false;
		this._canCollectStar = false;
		this.CancelInvoke("CollectStar");
		this.CancelInvoke("StopAnimation");
		this.gameObject.SetActive(false);
	}
}
