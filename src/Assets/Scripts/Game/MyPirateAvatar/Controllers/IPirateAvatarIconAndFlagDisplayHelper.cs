/*
 * Puts an avatar's face, flag or in-bucket image onto a target object, given its renderer, its
 * mesh filter and the pirate avatar id to show.
 */
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public interface IPirateAvatarIconAndFlagDisplayHelper
    {        
        void SetMyPirateAvatarFaceForAvatarObject(Renderer iconRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId);
        void SetMyPirateAvatarFlagForAvatarObject(Renderer flagRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId);
        void SetMyPirateAvatarInBucketForAvatarObject(Renderer flagRenderer, MeshFilter meshFilter, GameObject target, string pirateAvatarId);        
    }
}
