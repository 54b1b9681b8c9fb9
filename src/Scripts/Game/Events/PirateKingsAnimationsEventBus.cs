/*
 * Gathers animation milestones from the wheel, the enemy and player buckets, avatar reveals, Inky,
 * powerups and special offers into one object. Whoever plays an animation calls the matching
 * Report method, which raises the event of the same name without the Report prefix through
 * SafeInvoke. Each of the 22 events has exactly one Report method. Only the powerup event carries
 * data: the PowerupBottleAnimationState that completed. The bus keeps no state, so it neither
 * orders nor stores milestones, and a listener that subscribes after a report has missed it.
 */
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups;
using System;

namespace PirateKings.Game.Events
{
    public class PirateKingsAnimationsEventBus : IPirateKingsAnimationsEventBus
    {
        /// <summary>
        /// The start and end of the wheel switch are separate events, and nothing here checks that
        /// an end follows a start.
        /// </summary>
        public event Action WheelSwitchAnimationStarted;
        public event Action WheelSwitchAnimationEnded;
        public event Action GoldenWedgeAnimationEnded;

        /// <summary>
        /// The enemy bucket Report methods are declared in a different order from these events.
        /// Neither order affects when each event fires.
        /// </summary>
        public event Action EnemyBucketOutOfScreen;
        public event Action EnemyBucketWentAway;
        public event Action EnemyBucketCameNearTheIsland;
        public event Action EnemyBucketGoOutFromTheIsland;

        public event Action PlayerBucketOutOfScreen;
        public event Action PlayerBucketNearTheWheel;
        public event Action PlayerBucketNearTheIsland;

        public event Action AvatarRevealAnimationFinished;

        public event Action CannonballShot;

        public event Action InkyEntrance;
        public event Action InkyInactive;

        public event Action NewPirateAvatarBoughtHideAnimationFinished;

        /// <summary>
        /// Three of these events mark ends and one marks a start. The bus does not enforce any
        /// sequence among them.
        /// </summary>
        public event Action DuplicateAvatarFadeOutAnimationEnded;
        public event Action DuplicateAvatarFadeInAnimationEnded;
        public event Action RevealDuplicateAvatarAnimationEnded;
        public event Action HideDuplicateAvatarAnimationStarted;

        public event Action<PowerupBottleAnimationState> PowerupAnimationStateCompleted;

        public event Action SpecialOfferAnimationSequenceEnd;

        public event Action SpecialOfferChestAnimationEnd;

        public void ReportWheelSwitchAnimationStarted()
        {
            WheelSwitchAnimationStarted.SafeInvoke();
        }

        public void ReportWheelSwitchAnimationEnded()
        {
            WheelSwitchAnimationEnded.SafeInvoke();
        }

        public void ReportGoldenWedgeAnimationEnded()
        {
            GoldenWedgeAnimationEnded.SafeInvoke();
        }

        public void ReportEnemyBucketWentAway()
        {
            EnemyBucketWentAway.SafeInvoke();
        }

        public void ReportEnemyBucketOutOfScreen()
        {
            EnemyBucketOutOfScreen.SafeInvoke();
        }

        public void ReportEnemyBucketCameNearTheIsland()
        {
            EnemyBucketCameNearTheIsland.SafeInvoke();
        }

        public void ReportEnemyBucketGoOutFromTheIsland()
        {
            EnemyBucketGoOutFromTheIsland.SafeInvoke();
        }

        public void ReportPlayerBucketNearTheIsland()
        {
            PlayerBucketNearTheIsland.SafeInvoke();
        }

        public void ReportPlayerBucketNearTheWheel()
        {
            PlayerBucketNearTheWheel.SafeInvoke();
        }

        public void ReportPlayerBucketOutOfScreen()
        {
            PlayerBucketOutOfScreen.SafeInvoke();
        }

        public void ReportNewPirateAvatarBoughtHideAnimationFinished()
        {
            NewPirateAvatarBoughtHideAnimationFinished.SafeInvoke();
        }

        public void ReportDuplicateAvatarFadeOutAnimationEnded()
        {
            DuplicateAvatarFadeOutAnimationEnded.SafeInvoke();
        }

        public void ReportDuplicateAvatarFadeInAnimationEnded()
        {
            DuplicateAvatarFadeInAnimationEnded.SafeInvoke();
        }

        public void ReportRevealDuplicateAvatarAnimationEnded()
        {
            RevealDuplicateAvatarAnimationEnded.SafeInvoke();
        }

        public void ReportHideDuplicateAvatarAnimationStarted()
        {
            HideDuplicateAvatarAnimationStarted.SafeInvoke();
        }

        public void ReportAvatarRevealAnimationFinished()
        {
            AvatarRevealAnimationFinished.SafeInvoke();
        }

        public void ReportCannonballShot()
        {
            CannonballShot.SafeInvoke();
        }

        public void ReportInkyEntrance()
        {
            InkyEntrance.SafeInvoke();
        }

        public void ReportInkyInactive()
        {
            InkyInactive.SafeInvoke();
        }

        /// <summary>
        /// The state is forwarded as given, so listeners can branch on which bottle stage finished.
        /// </summary>
        public void ReportPowerupAnimationStateCompleted(PowerupBottleAnimationState state)
        {
            PowerupAnimationStateCompleted.SafeInvoke(state);
        }

        /// <summary>
        /// The chest end and the sequence end fire independently, so reporting the chest end does
        /// not raise SpecialOfferAnimationSequenceEnd.
        /// </summary>
        public void ReportSpecialOfferChestAnimationEnd()
        {
            SpecialOfferChestAnimationEnd.SafeInvoke();
        }

        public void ReportSpecialOfferAnimationSequenceEnd()
        {
            SpecialOfferAnimationSequenceEnd.SafeInvoke();
        }
    }
}
