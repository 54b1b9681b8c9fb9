using System;
using PirateKings.Framework.DataTypes;
using UnityEngine;

public interface IWheel
{
	event Action<bool> OnSpinStarterd;

	event Action<WheelSegmentEconomy> OnFinishSpin;

	bool AddedShield { get; }

	bool HasQueuedWheelSwitch { get; }

	SpinBar SpinBar { get; }

	GameObject WheelMesh { get; }

	void AdjustToIsland(PlayerIsland island, WheelBetMultiplier economy, bool immediate);

	Nortaria.Promises.Promise PlayQueuedWheelSwitchAnimation();

	void ShowWheel();

	void HideWheel();

	void ShowButton();

	void HideButton();

	void SetButtonVisibility(bool isVisible);

	void FirstTimeMessage();
}
