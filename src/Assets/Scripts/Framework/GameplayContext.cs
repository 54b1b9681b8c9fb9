/*
 * Scene view that holds inspector references for gameplay (managers, configuration arrays, UI
 * views and cameras) and sets up a GameplayContext around itself. Awake creates the context,
 * stores it in the inherited context field and starts it. Start then calls InitializeOnStart on
 * the same instance.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Views.TopWoodBar;
using PirateKings.Assets.Scripts.Managers;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.GameElements;
using PirateKings.Framework.Services;
using PirateKings.Framework.Views;
using PirateKings.GUI.MainMenu;
using PirateKingsConfigurationEditor;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.Framework
{
    public class GameplayContextView : ContextView
    {
        /// <summary>
        /// Unity serializes public fields, so these references come from the scene; this class
        /// never checks them for null.
        /// </summary>
        public MainMenuController MainMenuController;
        public PowerupFxManager PowerupFxManager;
        public AttackFxManager AttackFxManager;
        public StealFxManager StealFxManager;
        public PirateKingsClientInputManagerConfiguration InputManagerConfig;
        public PowerUpTypeToSprite[] PowerupSpritesConfig;
        public TopWoodBarView TopWoodBarView;
        public OtherPlayerIslandManager OtherPlayerIslandManager;
        public PremiumStoreFxManager PremiumStoreFxManager;
        public WheelSegmentEconomyToIcon[] WheelEconomyIcons;
        public PirateKings.Assets.Scripts.GUI.IslandShop.IslandShop IslandShop;
        public Sprite CashWheelCampaignIcon;
        public TournamentsFxManager TournamentsFxManager;

        public Button PirateKingsButton;
        public PirateKingWheelView WheelView;
        public PirateKingsSpinBetControlsView BetControlsView;
        public Camera GameWorldCamera;
        public Camera GuiCamera;
        public Camera TkCamera;
        public Camera FxCamera;

        /// <summary>
        /// Typed reference kept so that Start can call InitializeOnStart on the same context that
        /// Awake started.
        /// </summary>
        private GameplayContext _context;

        private void Awake()
        {
            _context = new GameplayContext(this);
            context = _context;
            _context.Start();
        }

        /// <summary>
        /// Unity calls Start after Awake, so the context is started before its start-time
        /// initialization runs.
        /// </summary>
        private void Start()
        {
            _context.InitializeOnStart();
        }
    }
}
