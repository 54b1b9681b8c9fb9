/*
 * Shows a count badge: SetNotifications stores the count, raises OnNotificationCountChange, hides
 * the object at zero and otherwise writes and commits the number to the sprite font.
 */
using System;
using MideRel;
using UnityEngine;

public class NotificationCounter : MonoBehaviour {

    public exSpriteFont NotificationText;
    
    public Action OnNotificationCountChange;
    public int NotificationCount { get; private set; }
	
    public void SetNotifications(int amount)
    {
        NotificationCount = amount;
        if (OnNotificationCountChange != null)
        {
            OnNotificationCountChange();
        }
        gameObject.SetActive(amount > 0);
        if (amount == 0)
        {
            return;
        }
     
        NotificationText.text = amount.ToString();
        NotificationText.Commit();
    }
}
