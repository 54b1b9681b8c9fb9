/*
 * Plain data holder of five string fields and a long price for a chest-buy button.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Response
{
  public class BuyChestButton
  {
    public string BgUrl;
    public string BannerUrl;
    public string BtnUrl;
    public string BtnTxt;
    public string Label;
    public long Price;
  }
}
