/*
 * Holds Inspector-assigned references to a fill-bar slider, two text labels for that bar, and an
 * array of icon images, with no behaviour of its own.
 */
using PirateKings.Components.UI;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestNotificationView : View
{
    [SerializeField] private Slider _fillBarSlider;
    [SerializeField] private TextMeshProUGUI _fillBarOverlayText;
    [SerializeField] private TextMeshProUGUI _fillBarUnderlayText;

    [SerializeField] private Image[] _questsIcons;
 }
