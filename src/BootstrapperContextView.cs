/*
 * Persistent scene object that builds the BootstrapperContext from assets set in the inspector,
 * publishes it to JellyServiceLocator and starts it. The START listener is added before
 * Start().Launch(), because Launch dispatches START and a listener added later would miss it.
 * Handling START loads the scene at build index 1.
 */
using MideRel;
using MideRel.FacebookConnector.Utils;
using PirateKings.Assets.Scripts.Framework.BootStrapper;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PirateKings.Assets.Scripts.Framework.BootStrapper
{
	public class BootstrapperContextView : ContextView
	{
		[SerializeField]
		private AvatarMaterialContainer _avatarMaterialContainer;

		[SerializeField]
		private JellyFacebookSettings _jellyFacebookSettings;

		[SerializeField]
		private Texture2D _defaultFacebookProfile;

		private void Awake()
		{
			// Kept alive across scene loads so that the context it owns survives the switch to the
			// next scene.
			DontDestroyOnLoad(gameObject);
			var bootstrapperContext = new BootstrapperContext(this, _avatarMaterialContainer, _jellyFacebookSettings, _defaultFacebookProfile);
			JellyServiceLocator.SetBootstrapperContext(bootstrapperContext);

			bootstrapperContext.EventDispatcher.AddListener(ContextEvent.START, OnContextStart);
			context = bootstrapperContext;
			context.Start().Launch();
		}

		private void OnContextStart(IEvent e)
		{
			LoadPreloaderScene();
		}

		private void LoadPreloaderScene()
		{
			SceneManager.LoadSceneAsync(1);
		}
	}
}
