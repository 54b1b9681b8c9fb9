using UnityEngine;

namespace PirateKings.Assets.Scripts.Managers
{
    public interface IAvatarMaterialContainer
    {
        Material MyPirateAvatarIconsMaterial { get; }

        Material MyPirateAvatarFlagsMaterial { get; }

        Material MyPirateAvatarFaceMaterial { get; }
    }
}
