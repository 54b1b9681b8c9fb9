/*
 * Holds inspector references to a menu's title, image, invite button and two line objects; Start
 * does nothing.
 */
using MideRel;
using MideRel.Extensions;
using UnityEngine;

public class NoFriendsMenu : MonoBehaviour
{
    public Transform Title;
    public Transform Image;
    public Transform InviteButton;
    public GameObject Line1;
    public GameObject Line2;

	void Start () 
    {
	    
	}
}
