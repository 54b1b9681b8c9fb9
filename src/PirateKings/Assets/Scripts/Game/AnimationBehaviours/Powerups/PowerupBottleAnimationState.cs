namespace PirateKings.Assets.Scripts.Game.AnimationBehaviours.Powerups
{
    public enum PowerupBottleAnimationState
    {
        Prep,
        GoToWheel
    }
}
