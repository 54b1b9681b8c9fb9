/*
 * A premium store animation that also emits a burst of CoinAmount coin particles on every play,
 * alongside the base animations and particles.
 */
using UnityEngine;

public class CashAnimation : PremiumStoreAnimation
{
    public ParticleSystem Coins;

    public int CoinAmount = 50;

    protected override void Initialize()
    {
        // Negative inspector values become 0, so Emit never receives a negative count.
        CoinAmount = Mathf.Clamp(CoinAmount, 0, int.MaxValue);
        base.Initialize();
    }

    public override void Play()
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }

        // Setting zero particles clears coins left from an earlier play, so each burst starts
        // alone.
        Coins.SetParticles(GameManager.Instance.EmptyParticles, 0);
        Coins.Stop();
        Coins.Emit(CoinAmount);
        base.Play();
    }
}
