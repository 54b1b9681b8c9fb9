/*
 * Keeps a vertical stack of Coin objects in an array ordered bottom to top. The coin at index i
 * sits i*CoinHeight above the transform, with a small random XZ jitter. SetStartingCoins builds
 * the stack directly, AddCoins extends it, and DestroyCoin removes one coin. After building or
 * adding, SetCollider fits the BoxCollider around the stack. Touches go only to the top coin, and
 * only while Usable is true.
 */
using System;
using System.Collections;
using UnityEngine;
using MideRel;

public class CoinStacks : MonoBehaviour, ITouchable
{
    public GameObject CoinPrefab;
    public float CoinHeight = 0.05458069f;
    public float MaxCoinXZRandomness = 0.03f;
    public ParticleSystem AddCoinsEffect;
    public float CoinFallTime = 0.8f;

    private Vector3 _spawnPosition;
    private Coin[] _coins;
    public bool Usable
    {
        get; set;
    }

    void Start()
    {
        // Converts the top edge of the screen to world space, keeps only its height, and takes x
        // and z from the stack so new coins drop straight down onto it.
        _spawnPosition = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height);
        _spawnPosition.x = transform.position.x;
        _spawnPosition.z = transform.position.z;
    }

    public void SetStartingCoins(int amount)
    {
        // The array is replaced even for zero coins, so HasCoins becomes false and AddCoins can
        // still copy from it.
        _coins = new Coin[amount];
        // Returns before SetCollider, because that method reads _coins[0].
        if (amount == 0)
        {
            return;
        }
        for (int i = 0; i < _coins.Length; i++)
        {
            // Starting coins are placed directly in their final slots, with no animation.
            GameObject coinObject = (GameObject)GameObject.Instantiate(CoinPrefab,CalculateEndCoinPosition(i),Quaternion.identity);
            Coin coin = coinObject.GetComponent<Coin>();
            coin.transform.parent = transform;
            coin.transform.localRotation = Quaternion.identity;
            _coins[i] = coin;
        }

        SetCollider();
    }

    /// <summary>
    /// _coins is read here, so SetStartingCoins must run first. For example, a stack of 3 plus 2
    /// coins gives a new array of 5. The new coins fill indices 3 and 4, and the effect appears at
    /// slot 4. When animated, coins spawn 0.1s apart, and the routine then waits
    /// CoinFallTime*amount, which is 1.6s for 2 coins at 0.8. _coins is swapped only after the
    /// loop, so until then HasCoins and GetTopCoin still see the old stack.
    /// </summary>
    public IEnumerator AddCoins(long amount)
    {
        //Fixed to show fly coins only in SlotMachine, and not in wheel FastForward.
        bool showAnimation = (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine);
        // Zero or negative amounts log an error and end the coroutine with the stack unchanged.
        if (amount <= 0)
        {
            Debug.LogError("Invalid coin amount.", gameObject);
            yield break;
        }
        Instantiate(AddCoinsEffect, CalculateEndCoinPosition((_coins.Length + amount-1)), Quaternion.identity);
        Coin[] temp = new Coin[_coins.Length + amount];
        _coins.CopyTo(temp, 0);
        for (int i = _coins.Length; i < temp.Length; i++)
        {
            GameObject coinObject;
            if(showAnimation)
            {
                coinObject = (GameObject)GameObject.Instantiate(CoinPrefab,_spawnPosition,Quaternion.identity);
            }
            else
            {
                coinObject = (GameObject)GameObject.Instantiate(CoinPrefab,CalculateEndCoinPosition(i),Quaternion.identity);
            }

            Coin coin = coinObject.GetComponent<Coin>();
            temp[i] = coin;
            coin.transform.parent = this.transform;
            coin.transform.localRotation = Quaternion.identity;
            if(showAnimation)
            {
                Vector3JellyTween.Play<MoveTween>(coin.gameObject,CalculateEndCoinPosition(i),CoinFallTime,Easing.EaseType.EaseOutBounce);
                yield return new WaitForSeconds(0.1f);
            }
        }

        _coins = temp;
        if(showAnimation)
        {
            yield return new WaitForSeconds(CoinFallTime * amount);
        }
        SetCollider();
        SlotMachine.Instance.ShowAndUpdateButton();
    }

    /// <summary>
    /// The jitter is drawn again on every call, so the effect position and the coin that lands in
    /// the same slot differ slightly. With the default height, slot 4 sits about 0.218 above the
    /// transform.
    /// </summary>
    private Vector3 CalculateEndCoinPosition(long coinIndex)
    {
        var xzOffset = UnityEngine.Random.insideUnitCircle * MaxCoinXZRandomness;
        return transform.position + ( coinIndex * Vector3.up * CoinHeight) + new Vector3(xzOffset.x, 0, xzOffset.y);
    }

    /// <summary>
    /// Finds the coin by reference. A coin not in the stack logs an error and is neither removed
    /// nor destroyed.
    /// </summary>
    public void DestroyCoin(Coin coin)
    {
        int removeIdx = 0;
        bool foundIndex = false;
        for (int i = 0; i < _coins.Length; i++)
        {
            if (_coins[i] != coin) continue;
            foundIndex = true;
            removeIdx = i;
            break;
        }

        if (!foundIndex)
        {
            Debug.LogError("Tried to remove non-existing coin.", gameObject);
            return;
        }

        // Rebuilds the array without that slot before the GameObject is destroyed.
        _coins = _coins.RemoveObjectAtIndex<Coin>(removeIdx);
        Destroy(coin.gameObject);
    }

    private void SetCollider()
    {
        // The cast requires that the attached collider is a BoxCollider.
        var bc = (BoxCollider)this.GetComponent<Collider>();
        // Centres the box on the middle coin and makes it CoinHeight times the count tall. For
        // example, 5 coins centre the box on index 2 and give a height of 5*CoinHeight. Width and
        // depth come from the bottom coin's scale.
        bc.center = _coins[_coins.Length / 2].transform.localPosition;
        var bounds = bc.size;
        bounds.x = _coins[0].transform.localScale.x;
        bounds.z = _coins[0].transform.localScale.z;
        bounds.y = (CoinHeight * _coins.Length);
        bc.size = bounds;
    }

    public void OnTouch()
    {
        if (!Usable) return;
        // An empty stack makes this index -1 and throws. The same applies to GetTopCoin and
        // GetTopCoinAnimationLength, and HasCoins reports whether a top coin exists.
        _coins[_coins.Length - 1].OnTouch();
    }

    public void OnRelease()
    {
        
    }

    public Coin GetTopCoin()
    {
        return _coins[_coins.Length - 1];
    }

    public float GetTopCoinAnimationLength()
    {
        return _coins[_coins.Length - 1].GetAnimationLength();
    }

    public bool HasCoins()
    {
        return _coins.Length > 0;
    }
}
