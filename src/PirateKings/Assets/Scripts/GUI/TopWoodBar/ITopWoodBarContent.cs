using System.Collections.Generic;
using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    public interface ITopWoodBarContent
    {
        Sprite TopWoodBarIcon { get; }

        List<TopWoodBarButtonData> Buttons { get; }
    }
}
