/*
 * Holds five decal GameObjects as public settable properties, each marked with a BundleMember
 * attribute whose string names its asset; the properties carry no logic of their own.
 */
namespace PirateKings.Assets.Scripts.Managers.AssetBundleManagment.DecalsAssetBundlePackages
{
  using MideRel.DownloadableContent.Data;
  using UnityEngine;

  public class DecalsBundlePackage : AbstractBundlePackage
  {
    [BundleMember("button")]
    public GameObject ButtonDecal
    {
      get; set; }

    [BundleMember("island")]
    public GameObject IslandDecal
    {
      get; set; }

    [BundleMember("camera")]
    public GameObject CameraDecal
    {
      get; set; }

    [BundleMember("wheel")]
    public GameObject WheelDecal
    {
      get; set; }

    [BundleMember("daily")]
    public GameObject DailyDecal
    {
      get; set; }
  }
}
