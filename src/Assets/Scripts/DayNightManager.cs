/*
 * Drives day and night visuals from the local clock, or from _testHour when IsTest is set. Every
 * frame it passes the day fraction to the sky shader and rotates SunMoon. The ambient gradient
 * colour is written to the first ambient renderer's shared material only during the first 30
 * frames after Start, on frames that are multiples of the skip interval, or every frame in test
 * mode. Awake must run first, because it sets the property ID and the interval.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;
using UnityEngine;

public class DayNightManager : MonoBehaviour
{
	private const int SECONDS_PER_HOUR = 60 * 60;
	private const int SECONDS_PER_DAY = 24 * 60 * 60;
	private const string SHADER_AMBIENT_COLOR_PROPERTY_NAME = "_AmbientColor";
	private const string SKY_SHADER_GAME_TIME_PROPERTY_NAME = "_GameTime";

	[SerializeField]
	public bool IsTest;

	[SerializeField]
	private bool _useTestColor;

	[SerializeField]
	public float _testHour;

	[SerializeField]
	private List<Renderer> _ambientRenderers;

	public float TimeMultiplier = 1.0f;

	public Renderer SkyCylinder;

	public int ShowSun = 9;

	public int ShowMoon = 20;

	public Transform SunMoon;

	public float SunMoonOffset;

	public GameObject FireFlies;

	public Gradient GradientAmbient;

	public bool TestTime;

	public Color TestColor = Color.gray;

	private int _ambientHourChange;

	private float _ambientLightProgress;
	private Color _initialAmbientLight;
	private Color _targetAmbientLight;
	private Vector2 _textureOffset;
	private Vector3 _sunMoonRotation;
	private Material _skyMat;

	private int _startExecuteFrame;
	private Material _ambientRenderersSharedMaterial;
	private int AmbientColorPropertyId;
	private int _forceSetAmbientThresholdFrames = 30;

	private Color TimedAmbientLightColor
	{
		get
		{
			// This evaluates the day fraction, for example 18:00 -> 64800 / 86400 = 0.75.
			return this.GradientAmbient.Evaluate(this.TotalDaySeconds / SECONDS_PER_DAY);
		}
	}

	private float TotalDaySeconds
	{
		get
		{
			if (this.IsTest)
			{
				// A test hour of 6.5 becomes 23400 seconds.
				return this._testHour * SECONDS_PER_HOUR;
			}

			return (float)DateTime.Now.TimeOfDay.TotalSeconds;
		}
	}

	private void ResetSunMoonRotation()
	{
		this._sunMoonRotation.y = 0;
		this._sunMoonRotation.z = 0;
	}

	protected void Awake()
	{
		if (!_ambientRenderers.IsNullOrEmpty())
		{
			// Because the material is shared, the colour set here reaches every renderer that uses
			// it.
			_ambientRenderersSharedMaterial = _ambientRenderers[0].sharedMaterial;
		}
		AmbientColorPropertyId = Shader.PropertyToID(SHADER_AMBIENT_COLOR_PROPERTY_NAME);
		// With the default targetFrameRate of -1 the Max gives 30, so the interval is 9000 frames,
		// about five minutes at 30 fps.
		AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL = 300 * Mathf.Max(Application.targetFrameRate, 30);
	}

	private void Start()
	{
		this.ResetSunMoonRotation();

		this._skyMat = this.SkyCylinder.material;

		_startExecuteFrame = Time.frameCount;
	}

	private void Update()
	{
		// The Lerp from 0 to 1 only clamps the fraction.
		this._skyMat.SetFloat(SKY_SHADER_GAME_TIME_PROPERTY_NAME, Mathf.Lerp(0, 1, this.TotalDaySeconds / SECONDS_PER_DAY));

		this._sunMoonRotation.x = this.CalculateSunMoonRotationX();

		this.SunMoon.localEulerAngles = this._sunMoonRotation;

		this.SetAmbientLightIfRequired();
	}

	private void SetAmbientLightIfRequired()
	{
		// These forced frames make sure the colour is set soon after start, because the interval
		// check passes rarely.
		bool isInForcedFrames = Time.frameCount - _startExecuteFrame < _forceSetAmbientThresholdFrames;
		bool shouldCalculateColors = (Time.frameCount % AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL) == 0;

		if (isInForcedFrames || shouldCalculateColors || IsTest)
		{
			this.SetAmbientRendererColorAccordingToAmbientLight(this.TimedAmbientLightColor);
		}
	}

	private void SetAmbientRendererColorAccordingToAmbientLight(Color ambientLightColor)
	{
		_ambientRenderersSharedMaterial.SetColor(AmbientColorPropertyId, ambientLightColor);
	}

	/// <summary>
	/// From ShowSun to ShowMoon the angle runs from 60 to -10. For example, 14:30 with the defaults
	/// gives 5.5 / 11 = 0.5, which is 25. After ShowMoon it runs from -121 to -150.7 over four
	/// hours and then holds. From midnight it runs from -150.7 to -190 over six hours and then
	/// holds until ShowSun.
	/// </summary>
	private float CalculateSunMoonRotationX()
	{
		float totalHour = this.TotalDaySeconds / 60 / 60;

		if (totalHour >= this.ShowSun && totalHour < this.ShowMoon)
		{
			return Mathf.Lerp(60, -10, (totalHour - this.ShowSun) / (this.ShowMoon - this.ShowSun));
		}
		else if (totalHour >= this.ShowMoon)
		{
			return Mathf.Lerp(-121, -150.7f, (totalHour - this.ShowMoon) / 4);
		}
		else
		{
			return Mathf.Lerp(-150.7f, -190, totalHour / 6);
		}
	}

	/// <summary>
	/// This default is replaced in Awake, and it is shared by every instance.
	/// </summary>
	private static int AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL = 30;
}
