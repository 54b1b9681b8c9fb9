using System;
using System.Collections;

namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    public interface ITopWoodBar
    {
        event Action<int> WoodbarButtonClicked;
        event Action RibbonButtonClicked;
        event Action<TopWoodBarViewState> ViewStateChanged;

        TopWoodBarContentType LastContentType { get; }

        bool IsOpen { get; }

        ShopTimer ShopTimer { get; }

        TopWoodBarViewState ViewState { get; }

        void Show(TopWoodBarContentType contentType, string showTrigger = "", object data = null);

        IEnumerator Close(string closeTrigger = "");

        void SetRibbonState(TopWoodBarRibbonState state);

        void SetAllToggleButtonsOff();

        void SetToggleButton(int buttonIndex, bool isOn);
    }
}
