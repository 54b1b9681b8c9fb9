using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IslandMapScrollableItem : MonoBehaviour
{
    public float XBuffer = 60f;
    public tk2dSprite Sprite;
    public Text NameText;
    public Text CashRateText;
    public GUIFader TextFader;
    public Transform[] PiratePositions;
    public Color LockedColor = Color.gray;

    private readonly List<MapPirate> _pirates = new List<MapPirate>();
    private tk2dSpriteCollectionData _atlas;

    public MapIsland MapIsland { get; private set; }

    public MapLine Line { get; set; }

    public bool HasPirates
    {
        get { return _pirates.Count > 0; }
    }

    public void SetAtlas(tk2dSpriteCollectionData atlas)
    {
        _atlas = atlas;
    }

    public void Populate(int index, MapIsland mapIsland)
    {
        MapIsland = mapIsland;
        name = mapIsland.Name;
        NameText.text = mapIsland.Name;
        Sprite.SetSprite(_atlas, index);
        Sprite.color = mapIsland.Type == MapIsland.MapIslandType.Completed ? Color.white : LockedColor;
    }

    public void UpdateCashRateText(bool isAnimated)
    {
        int pirateAmount = IslandCashCollector.Instance.GetPirateAmount(MapIsland.Level);
        CashRateText.text = string.Format("${0:n0}", IslandCashCollector.Instance.GetIslandDailyGoldRate(MapIsland.Level, pirateAmount));
        if (isAnimated)
        {
            ShowText();
        }
    }

    public void ShowText()
    {
        StartCoroutine(TextFader.FadeIn());
    }

    public void HideText()
    {
        TextFader.FadeOut();
    }

    public void AddPirate(MapPirate pirate)
    {
        _pirates.Add(pirate);
    }

    public void PlacePirate(int index)
    {
        MapPirate pirate = _pirates.Find(p => (int)p.PirateType == index);
        pirate.transform.parent = PiratePositions[index];
        pirate.transform.localPosition = Vector3.zero;
        pirate.transform.localEulerAngles = Vector3.zero;
    }

    public void SetPirates(int amount)
    {
        ClearPirates();
        for (int i = 0; i < amount; i++)
        {
            MapPirate pirate = JellySingletonHolder<MapPiratePool>.Instance.GetPirate();
            pirate.PirateType = (MapPirate.PirateTypes)i;
            AddPirate(pirate);
            PlacePirate(i);
        }

        UpdatePirateStates();
    }

    public void ClearPirates()
    {
        foreach (MapPirate pirate in _pirates)
        {
            JellySingletonHolder<MapPiratePool>.Instance.ReturnPirate(pirate);
        }

        _pirates.Clear();
    }

    public void UpdatePirateStates()
    {
        MapPirate.PirateState state = IslandCashCollector.Instance.HasMaxGold ? MapPirate.PirateState.Sleeping : MapPirate.PirateState.Working;
        foreach (MapPirate pirate in _pirates)
        {
            pirate.CurrentState = state;
        }
    }
}
