/*
 * Manual test for the wheel's animated economy and skin switch. Awake puts the wheel on the first
 * economy. Pressing A runs a coroutine that resets the wheel to the first economy and source skin,
 * waits a second, then animates a switch to the second economy and the target textures. A lock
 * flag blocks overlapping runs until the switch promise settles.
 */
using Nortaria.Promises;
using System.Collections;
using UnityEngine;
using PirateKings.Framework.DataTypes;

public class WheelEconomyTest : MonoBehaviour
{
    [SerializeField]
    private Wheel _wheel;

    [SerializeField]
    private Texture2D _sourceWheelTex;
    [SerializeField]
    private Texture2D _targetWheelTex;
    [SerializeField]
    private Texture2D _targetDecalTex;
    [SerializeField]
    private Texture2D _sourceDecalTex;

    /// <summary>
    /// Set when a run starts and cleared once the switch promise settles either way; while set,
    /// PlayAnim ignores calls.
    /// </summary>
    private bool _animLock = false;
    private WheelBetMultiplier _economy1;
    private WheelBetMultiplier _economy2;
    /// <summary>
    /// Ten slots with both multipliers at 1: cash values run from 1,000 to 50,000,000, while steal,
    /// shield and attack carry 0.
    /// </summary>
    private static WheelBetMultiplier _testEconomyData = new WheelBetMultiplier
    (
        rewardMultiplier: 1,
        betMultiplier: 1,
        slots: new WheelEconomyDataSlot[]
    {
        new WheelEconomyDataSlot()
        {
            Id = 0,
            Type = "cash",
            Val = 1000L,
        },
        new WheelEconomyDataSlot()
        {
            Id = 1,
            Type = "steal",
            Val = 0L
        },
        new WheelEconomyDataSlot()
        {
            Id = 2,
            Type = "cash",
            Val = 50000000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 3,
            Type = "shield",
            Val = 0L
        },
        new WheelEconomyDataSlot()
        {
            Id = 4,
            Type = "cash",
            Val = 25000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 5,
            Type = "cash",
            Val = 50000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 6,
            Type = "attack",
            Val = 0L
        },
        new WheelEconomyDataSlot()
        {
            Id = 7,
            Type = "cash",
            Val = 5000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 8,
            Type = "spins",
            Val = 1000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 9,
            Type = "cash",
            Val = 10000L
        }
    }
    );
        
    /// <summary>
    /// Matches the first economy slot for slot except slot 2, whose cash drops from 50,000,000 to
    /// 5,000,000.
    /// </summary>
    private static WheelBetMultiplier _testEconomyData2 = new WheelBetMultiplier
    (
        rewardMultiplier: 1,
        betMultiplier: 1,
        slots: new WheelEconomyDataSlot[]
    {
        new WheelEconomyDataSlot()
        {
            Id = 0,
            Type = "cash",
            Val = 1000L,
        },
        new WheelEconomyDataSlot()
        {
            Id = 1,
            Type = "steal",
            Val = 0L
        },
        new WheelEconomyDataSlot()
        {
            Id = 2,
            Type = "cash",
            Val = 5000000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 3,
            Type = "shield",
            Val = 0L
        },
        new WheelEconomyDataSlot()
        {
            Id = 4,
            Type = "cash",
            Val = 25000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 5,
            Type = "cash",
            Val = 50000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 6,
            Type = "attack",
            Val = 0L
        },
        new WheelEconomyDataSlot()
        {
            Id = 7,
            Type = "cash",
            Val = 5000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 8,
            Type = "spins",
            Val = 1000L
        },
        new WheelEconomyDataSlot()
        {
            Id = 9,
            Type = "cash",
            Val = 10000L
        }
    }
    );

    private void Awake()
    {
        // These fields hold references to the shared static objects, not copies.
        _economy1 = _testEconomyData;
        _economy2 = _testEconomyData2;
        _wheel.ApplyEconomyImmediate(_economy1);
    }

    private IEnumerator Test()
    {
        _animLock = true;
        // Resetting economy and skin first makes each run start from the same state, even after an
        // earlier run left the wheel on the second economy.
        _wheel.ApplyEconomyImmediate(_economy1);
        _wheel.ChangeSkinImmediate(_sourceWheelTex, _sourceDecalTex);
        // Keeps the reset state on screen for one second before the animation.
        yield return new WaitForSeconds(1);
        // The coroutine ends right after attaching the callbacks; the promise alone reports how
        // the animation ended.
        Promise p = _wheel.SwitchWheelWithAnimation(_economy2, _targetWheelTex, _targetDecalTex, 4);
        p.WhenSuccess(() => { Debug.Log("Animation success"); });
        p.WhenFail(() => {
        Debug.LogError("Animation failed");
        });
        // Releases the lock on success or failure, so a failed animation still allows later runs.
        p.WhenAnyResult(() => {
        _animLock = false;
        });
    }

    public void PlayAnim()
    {
        if (_animLock == false)
        {
            StartCoroutine(Test());
        }
    }

    private void Update()
    {
        // Key A is polled each frame as the trigger for a test run.
        if (Input.GetKeyDown(KeyCode.A))
        {
            PlayAnim();
        }
    }
}
