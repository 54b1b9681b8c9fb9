/*
 * Event bus for animation milestones. Each event has a Report method of the same name, so
 * animation code can announce moments such as the wheel switch, enemy and player bucket moves,
 * avatar reveals and special-offer sequences. Listeners subscribe without holding a reference to
 * the object being animated. Almost all events carry no data; only the powerup event passes a
 * PowerupBottleAnimationState.
 */
using System;
using PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups;

namespace PirateKings.Game.Events
{
    public interface IPirateKingsAnimationsEventBus
    {
        /// <summary>
        /// Started and Ended come as a pair around the wheel switch animation, so a listener
        /// waiting on Ended relies on the reporter calling both.
        /// </summary>
        event Action WheelSwitchAnimationStarted;
        event Action WheelSwitchAnimationEnded;
        event Action GoldenWedgeAnimationEnded;
        event Action EnemyBucketOutOfScreen;
        event Action EnemyBucketWentAway;
        event Action EnemyBucketCameNearTheIsland;
        event Action EnemyBucketGoOutFromTheIsland;
        event Action PlayerBucketOutOfScreen;
        event Action PlayerBucketNearTheWheel;
        event Action PlayerBucketNearTheIsland;
        event Action AvatarRevealAnimationFinished;
        event Action CannonballShot;

        event Action InkyEntrance;
        event Action InkyInactive;
        event Action NewPirateAvatarBoughtHideAnimationFinished;
        event Action DuplicateAvatarFadeOutAnimationEnded;

        event Action DuplicateAvatarFadeInAnimationEnded;
        event Action RevealDuplicateAvatarAnimationEnded;

        /// <summary>
        /// Unlike its neighbours, this event marks the start, not the end, of the hide duplicate
        /// avatar animation.
        /// </summary>
        event Action HideDuplicateAvatarAnimationStarted;

        event Action<PowerupBottleAnimationState> PowerupAnimationStateCompleted;

        event Action SpecialOfferAnimationSequenceEnd;
        event Action SpecialOfferChestAnimationEnd;

        void ReportWheelSwitchAnimationStarted();
        void ReportWheelSwitchAnimationEnded();
        void ReportGoldenWedgeAnimationEnded();
        void ReportEnemyBucketOutOfScreen();
        void ReportEnemyBucketWentAway();
        void ReportEnemyBucketCameNearTheIsland();
        void ReportEnemyBucketGoOutFromTheIsland();
        void ReportPlayerBucketNearTheIsland();
        void ReportPlayerBucketNearTheWheel();
        void ReportPlayerBucketOutOfScreen();
        void ReportNewPirateAvatarBoughtHideAnimationFinished();
        void ReportAvatarRevealAnimationFinished();

        void ReportDuplicateAvatarFadeOutAnimationEnded();
        void ReportDuplicateAvatarFadeInAnimationEnded();
        void ReportRevealDuplicateAvatarAnimationEnded();
        void ReportHideDuplicateAvatarAnimationStarted();

        void ReportCannonballShot();

        void ReportInkyEntrance();
        void ReportInkyInactive();
        /// <summary>
        /// Takes the completed state, so one event can serve every stage of a powerup bottle
        /// animation.
        /// </summary>
        void ReportPowerupAnimationStateCompleted(PowerupBottleAnimationState state);

        void ReportSpecialOfferAnimationSequenceEnd();
        void ReportSpecialOfferChestAnimationEnd();
    }
}
