/*
 * Spins the front clouds, back clouds and ship around their y axes every frame at speeds given in
 * degrees per second. The ship turns the opposite way and only while it is active. ChangeSpeed and
 * ResetSpeed tween the cloud speeds through ValueToTween components, whose OnValueChanged
 * callbacks write the values back into FrontCloudsMovement and BackCloudsMovement. Start records
 * the starting speeds that ResetSpeed returns to.
 */
using UnityEngine;

public class Clouds : JellySingleton<Clouds, Clouds>
{
	public float BackCloudsMovement = 0.4f;

	public float FrontCloudsMovement = 1.0f;

	public float ShipMovement = 0.6f;

	public Transform BackClouds;

	public Transform FrontClouds;
    
	public Transform Ship;

	public bool ReverseMoveDirection;

	private bool _isShipActive;

	public bool IsShipActive 
	{
		get { return _isShipActive; }
		set
		{
			_isShipActive = value;
			Ship.gameObject.SetActive(_isShipActive); // Switch Off/On Inactive Images via gameObj active flag
		}
	}

	/// <summary>
	/// These are captured in Start after the inspector values are applied, and ResetSpeed tweens
	/// back to them.
	/// </summary>
	private float _initialBackCloudsMovement;
	private float _initialFrontCloudsMovement;

	private ValueToTween _frontCloudsTween;
	private ValueToTween _backCloudsTween;

	private void Start()
	{
		this._initialBackCloudsMovement = this.BackCloudsMovement;
		this._initialFrontCloudsMovement = this.FrontCloudsMovement; 

		_frontCloudsTween = FrontClouds.GetComponent<ValueToTween>();
		// ChangeSpeed and ResetSpeed use both tweens without checks, so both cloud objects need a
		// ValueToTween.
		if (_frontCloudsTween != null)
		{
			_frontCloudsTween.OnValueChanged += this.OnFrontCloudsValueChanged;
		}

		_backCloudsTween = BackClouds.GetComponent<ValueToTween>();
		if (_backCloudsTween != null)
		{
			_backCloudsTween.OnValueChanged += this.OnBackCloudsValueChanged;
		}

		// Setting this through the property also shows the ship object.
		this.IsShipActive = true;
	}

	private void OnBackCloudsValueChanged(float currentValue)
	{
		this.BackCloudsMovement = currentValue;
	}

	private void OnFrontCloudsValueChanged(float currentValue)
	{
		 this.FrontCloudsMovement = currentValue;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;

		// ReverseMoveDirection flips only the clouds, and the ship always turns the negative way.
		if (ReverseMoveDirection)
		{
			// At the default front speed of 1.0, the front clouds make a full turn in 360 seconds.
			this.FrontClouds.Rotate(0, -this.FrontCloudsMovement * deltaTime, 0);
			this.BackClouds.Rotate(0, -this.BackCloudsMovement * deltaTime, 0);
		}
		else
		{
			this.FrontClouds.Rotate(0, this.FrontCloudsMovement * deltaTime, 0);
			this.BackClouds.Rotate(0, this.BackCloudsMovement * deltaTime, 0);
		}

		if (this.IsShipActive)
		{
			this.Ship.Rotate(0, -this.ShipMovement * deltaTime, 0);
		}
	}

	public void ChangeSpeed(float frontCloudsSpeed, float backCloudsSpeed, bool reverse)
	{
		// This clears the callback left by ResetSpeed, so a finishing reset tween cannot switch
		// the direction back after this change.
		_frontCloudsTween.OnTweenComplete = null;

		ReverseMoveDirection = reverse;

		_frontCloudsTween.Stop();
		_backCloudsTween.Stop();
				
		// Each tween starts from the current speed, so speed changes glide over half a second with
		// no jump.
		_frontCloudsTween.Play(FrontCloudsMovement, frontCloudsSpeed, 0.5f, Easing.EaseType.Easing);
		_backCloudsTween.Play(BackCloudsMovement, backCloudsSpeed, 0.5f, Easing.EaseType.Easing);
	}

	public void ResetSpeed()
	{
		// The direction is restored only when the front tween finishes, so the clouds slow down
		// while still moving in reverse.
		_frontCloudsTween.OnTweenComplete = ResetDirection;

		_frontCloudsTween.Stop();
		_backCloudsTween.Stop();
				
		_frontCloudsTween.Play(FrontCloudsMovement, _initialFrontCloudsMovement, 0.3f, Easing.EaseType.Easing);
		_backCloudsTween.Play(BackCloudsMovement, _initialBackCloudsMovement, 0.3f, Easing.EaseType.Easing);
	}

	private void ResetDirection()
	{
		ReverseMoveDirection = false;
	}

	/// <summary>
	/// Nothing needs setting up here.
	/// </summary>
	public override void Init()
	{
		return;
	}
}
