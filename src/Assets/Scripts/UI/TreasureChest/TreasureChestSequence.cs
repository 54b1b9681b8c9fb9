/*
 * Singleton whose Init caches the sequencer component on its own object.
 */
using UnityEngine;

public class TreasureChestSequence : JellySingleton<TreasureChestSequence, TreasureChestSequence>
{
    public USSequencer Sequence { get; private set; }

    public override void Init()
    {
        Sequence = GetComponent<USSequencer>();
    }
}
