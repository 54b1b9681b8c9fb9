/*
 * Posts a brag message through the shared Facebook service for the attack and steal outcomes
 * listed in BragType. Brag builds the candidate posts for the type and picks one at random. It
 * then fills the header with an optional extra value and passes everything, with a redirect URL
 * and the caller's callback, to PostOnWall. The redirect URL comes from the prelogin manager's
 * data when that data is present, and otherwise from a fixed placeholder. Everything is static,
 * and the only state is the IsBraggingInitiated flag.
 */
using MideRel;
using System;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Class for making bragging posts to user's Facebook wall
/// </summary>
public static class BragManager
{
    public static bool IsBraggingInitiated { get; set; }

    /// <summary>
    /// Each value has its own case in CreateBragInstances, and a value outside these four makes it
    /// throw.
    /// </summary>
    public enum BragType
    {
        AttackShield,
        AttackDamage,
        AttackDestroy,
        Steal
    }

    /// <summary>
    /// Holds one candidate post: Header may hold a {0} placeholder for Brag's extraParam, Text is
    /// the body and ImageUrl the picture, all set once in the constructor.
    /// </summary>
    public class BragInstance
    {
        public BragInstance(string header, string text, string imageUrl)
        {
            Header = header;
            Text = text;
            ImageUrl = imageUrl;
        }

        public string Header { get; private set; }
        public string Text { get; private set; }
        public string ImageUrl { get; private set; }
    }

	/// <summary>
	/// friendFbid, extraParam and callback go through to PostOnWall, and a null callback is passed
	/// on as null.
	/// </summary>
	public static void Brag(string friendFbid, BragType bragType, string extraParam = "", Action<bool, string, string> callback = null)
	{
        BragInstance[] bragInstances = CreateBragInstances(bragType);
        string redirectUrl;
        PreloginManager preLoginManager = JellyServiceLocator.PreloginManager;
        // When the prelogin manager has no data, the fixed URL below is used instead of
        // Data.FacebookBragURL.
        if (preLoginManager.Data != null)
        {
            redirectUrl = preLoginManager.Data.FacebookBragURL;
        }
        else
        {
            redirectUrl = "https://apps.facebook.com/YOUR_APP_NAMESPACE";
        }

        // Random.Range with ints excludes the upper bound, so for length 1 the range is 0 to 0 and
        // the single instance is always chosen. Longer arrays give each entry an equal chance.
        BragInstance instanceToUse = bragInstances[Random.Range(0, bragInstances.Length)];
        string description = instanceToUse.Header;
        // The header is formatted only for a non-empty extraParam. For example, a header "{0} was
        // blocked" with extraParam "X" becomes "X was blocked", while an empty extraParam leaves
        // "{0}" in the text.
        if (!string.IsNullOrEmpty(extraParam))
        {
            description = String.Format(description, extraParam);
        }
        // redirectUrl is passed twice, as second and eighth argument, and the chosen instance
        // supplies the description, text and image.
        JellyServiceLocator.PirateKingsFacebook.PostOnWall(friendFbid, redirectUrl, description,
                                                           "Pirate Kings!", instanceToUse.Text,
                                                           instanceToUse.ImageUrl, "Arrrg!",
                                                           redirectUrl, callback);
	}

    /// <summary>
    /// Builds a fresh array on each call, and every case here yields exactly one instance. Any
    /// other value, such as an int cast to BragType, throws ArgumentOutOfRangeException.
    /// </summary>
    private static BragInstance[] CreateBragInstances(BragType bragType)
	{
        BragInstance[] instances;

        switch (bragType)
        {
            case BragType.AttackShield:

                instances = new BragInstance[]{
                                  new BragInstance(
                                      PirateKingStrings.BragManager.ShieldBragTemplateBlock1,
                                      PirateKingStrings.BragManager.ShieldBragTemplateBlock2,
                                      "https://cdn.example/Brag/02_blocked.png"),
                              };
                break;
            case BragType.AttackDamage:

                instances = new BragInstance[]{
                                  new BragInstance(
                                     PirateKingStrings.BragManager.DamageBragTemplateBlock1,
                                     PirateKingStrings.BragManager.DamageBragTemplateBlock2,
                                     "https://cdn.example/Brag/02_damaged.png"),
                              };
                break;
            case BragType.AttackDestroy:
                instances = new BragInstance[]{
                                  new BragInstance(
                                      PirateKingStrings.BragManager.DestroyBragTemplateBlock1,
                                      PirateKingStrings.BragManager.DestroyBragTemplateBlock2,
                                      "https://cdn.example/Brag/02_destroy.png"),
                              };
                break;
            case BragType.Steal:
                instances = new BragInstance[]{
                                  new BragInstance(
                                      PirateKingStrings.BragManager.StealBragTemplateBlock1,
                                      PirateKingStrings.BragManager.StealBragTemplateBlock2,
                                      "https://cdn.example/Brag/02_Steal2.png"),
                              };
                break;
        default:
            throw new ArgumentOutOfRangeException ("bragType");
        }
        return instances;
    }
}
