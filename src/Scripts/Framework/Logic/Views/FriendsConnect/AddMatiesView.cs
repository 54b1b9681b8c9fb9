/*
 * Relays the add-friends button press as the ButtonClicked event.
 */
using System;
using MideRel.Extensions;
using strange.extensions.mediation.impl;

public class AddMatiesView : View
{
    public event Action ButtonClicked;
    
    public void AddMatiesButtonClicked()
    {
        ButtonClicked.SafeInvoke();
    }
}
