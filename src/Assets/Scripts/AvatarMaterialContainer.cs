/*
 * Holds the avatar and flag materials assigned in the Unity inspector and hands them out through
 * IAvatarMaterialContainer. Each getter returns its field as is, with no default or check. A slot
 * left empty in the inspector therefore reaches the caller as a null material.
 */
using UnityEngine;

using PirateKings.Assets.Scripts.Managers;

public class AvatarMaterialContainer : MonoBehaviour, IAvatarMaterialContainer 
{
	/// <summary>
	/// The fields are public as well as serialized, so other code can replace a material directly,
	/// while the interface properties only read.
	/// </summary>
	[SerializeField]
	public Material _regularMaterial;

	[SerializeField]
	public Material _facebookMaterial;

	[SerializeField]
	public Material _myPirateAvatarIconsMaterial;

	[SerializeField]
	public Material _myPirateAvatarFlagsMaterial;

	[SerializeField]
	public Material _myPirateAvatarFlagMaterial;

	[SerializeField]
	public Material _myPirateAvatarFaceMaterial;

	[SerializeField]
	public Material _nonFriendFacebookMaterial;

	[SerializeField]
	public Material _adminMaterial;

	[SerializeField]
	public Material _regularFlagMaterial;

	[SerializeField]
	public Material _adminFlagMaterial;
	
	#region IAvatarMaterialContainer implementation

	/// <summary>
	/// Each of the ten properties returns the field of the same name.
	/// </summary>
	public Material RegularMaterial 
	{
		get 
		{
			return _regularMaterial;
		}
	}

	public Material FacebookMaterial 
	{
		get 
		{
			return _facebookMaterial;
		}
	}

	public Material MyPirateAvatarIconsMaterial 
	{
		get 
		{
			return _myPirateAvatarIconsMaterial;
		}
	}

	public Material MyPirateAvatarFlagsMaterial 
	{
		get 
		{
			return _myPirateAvatarFlagsMaterial;
		}
	}

	public Material MyPirateAvatarFlagMaterial 
	{
		get 
		{
			return _myPirateAvatarFlagMaterial;
		}
	}

	public Material MyPirateAvatarFaceMaterial 
	{
		get 
		{
			return _myPirateAvatarFaceMaterial;
		}
	}

	public Material NonFriendFacebookMaterial 
	{
		get 
		{
			return _nonFriendFacebookMaterial;
		}
	}

	public Material AdminMaterial 
	{
		get 
		{
			return _adminMaterial;
		}
	}

	public Material RegularFlagMaterial 
	{
		get 
		{
			return _regularFlagMaterial;
		}
	}

	public Material AdminFlagMaterial 
	{
		get 
		{
			return _adminFlagMaterial;
		}
	}

	#endregion
}
