/*
 * Records which bucket position the player character currently occupies; only SetPosition changes
 * it, and nothing here acts on it.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
  public class PlayerPirateCharacterBucketPosition : MonoBehaviour
  {
    public PirateCharacterBucketPositionType PlayerBucketCurrentPosition { get; private set; }

    public void SetPosition(PirateCharacterBucketPositionType position)
    {
      PlayerBucketCurrentPosition = position;
    }
  }
}
