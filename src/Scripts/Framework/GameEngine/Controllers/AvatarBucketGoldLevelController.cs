/*
 * Shows one of the bucket's gold-level objects to match the island's gold percentage. The level is
 * set once in Awake and again on each BucketGoldLevelChanged event, and a locked island is shown
 * as full.
 */
using MideRel;
using UnityEngine;

public class AvatarBucketGoldLevelController : MonoBehaviour {

    [SerializeField]
    private GameObject[] _goldLevels;

    void Awake() {
        ChangeBucketGoldLevelOnAwake();
        JellyServiceLocator.GameplayEventBus.BucketGoldLevelChanged -= ChangeBucketGoldLevel;
        JellyServiceLocator.GameplayEventBus.BucketGoldLevelChanged += ChangeBucketGoldLevel;
    }

    private void ChangeBucketGoldLevelOnAwake() {
        // A locked island counts as 1.0, which selects the last level.
        float goldPercentage = JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.IsLocked ? 1.0f : JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.GoldPercentage;
        ChangeBucketGoldLevel(goldPercentage);
    }

    private void ChangeBucketGoldLevel(float goldPercentage) {
        int goldLevelIndex = PercentageToArrayIndex(_goldLevels.Length, goldPercentage);

        for (int index = 0; index < _goldLevels.Length; index++) {
            // Only the object at the computed index stays active; all the others are hidden.
            _goldLevels[index].SetActive(index == goldLevelIndex);
        }
    }

    public int PercentageToArrayIndex(int arrayLength, float percentage) {
        // With 4 levels: 0.3 gives ceil(1.2) = 2, minus 1 = index 1; 1.0 gives index 3; 0 gives
        // -1, which is clamped to index 0.
        return Mathf.Clamp(Mathf.CeilToInt(arrayLength * percentage) - 1, 0, arrayLength);
    }

    private void OnDestroy() {
        JellyServiceLocator.GameplayEventBus.BucketGoldLevelChanged -= ChangeBucketGoldLevel;
    }
}
