/*
 * A singleton scene component that holds serialized references and tuning values. Init does
 * nothing, so SetUp must be called separately. SetUp stretches the gold bucket's coin-flow
 * particle lifetime by the current aspect-ratio delta from CameraResolutionManager.
 */
using Assets.Scripts.Web_Service;
using UnityEngine;
using Assets.Scripts.Web_Service.ServerObjects;


public class CompletedIslandGUIManager : JellySingleton<CompletedIslandGUIManager, CompletedIslandGUIManager>
{

    [SerializeField]
    private Transform _goldBucket;

    [SerializeField]
    private ParticleSystem _goldBucketCoinFlowParticleSystem;

    [SerializeField]
    private IslandMapScrollableItem _islandMapScrollableItemPrefab;

    [SerializeField]
    private IslandMap _islandMap;

    [SerializeField]
    private OldPirateAvatar _oldPirateAvatar;

    [SerializeField]
    private Vector3 _goldBucketPositionOffset = new Vector3(0, -77, 0);

    [SerializeField]
    private Vector3 _goldBucketCoinFlowEuler = new Vector3(288f, 224.5f, 110f);

    [SerializeField]
    private float _goldBucketCoinFlowWebLifetime = 2f;

    [SerializeField]
    private float _islandMapScrollableItemScale = 1.3f;

    [SerializeField]
    private float _pirateAvatarLeftEdge = 500;

    [SerializeField]
    private float _pirateAvatarRightEdge = 800;

    [SerializeField]
    private Vector3 _bucketLockLocalPosition = new Vector3(0, 100f / 200f, -378f / 200f);

    [SerializeField]
    private float _bucketLockScaleRatio = 1.3f;

    public override void Init()
    {
        //nothing to do
    }

    public void SetUp()
    {
        SetUpGoldBucket();
        SetUpIslandMap();
    }

    private void SetUpIslandMap()
    {
    }

    private void SetUpGoldBucket()
    {
        var tmp = _goldBucketCoinFlowParticleSystem;
        // Multiplies the value already on the particle system, so each SetUp call compounds. For
        // example, a lifetime of 2 with a delta of 1.5 becomes 3, and a second call makes it 4.5.
        tmp.startLifetime *= JellySingletonHolder<CameraResolutionManager, CameraResolutionManager>.Instance.CurrentAspectRatioDelta;
    }
}
