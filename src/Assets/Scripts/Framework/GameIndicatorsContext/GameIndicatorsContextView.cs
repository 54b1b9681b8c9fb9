/*
 * Unity component that creates and starts a GameIndicatorsContext in Awake, then sets the
 * indicators animator's IsVisible flag to true.
 */
using UnityEngine;
using strange.extensions.context.impl;
using PirateKings.Framework;

namespace PirateKings.Assets.Scripts.Framework.Contexts.Views
{
    public class GameIndicatorsContextView : ContextView
	{
		[SerializeField]
		public Animator _indicatorsViewAnimator;

		public GameIndicatorsContextView()
		{
		}
				
		private void Awake()
		{
			context = new GameIndicatorsContext(this);
            context.Start();
            _indicatorsViewAnimator.SetBool("IsVisible", true);
        }
	} 
}
