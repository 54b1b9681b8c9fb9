/*
 * Places a builder animation at random spots over an item's sprite, using Animator state names and
 * a coroutine. Awake caches the Animator and the builder sprite's max bounds corner. Play stores
 * the item, computes the placement corners, activates the object and starts PlayBuildAnimation
 * through CoroutineService. Each pass plays a name different from the previous one, repositions
 * the builder and waits, and after _numberOfLoops passes Stop hides the object.
 */
using System.Collections;
using MideRel;
using MideRel.Extensions;
using UnityEngine;

namespace PirateKings.World
{
    public class BuildersAnimationNew : MonoBehaviour
    {
        private const float BUILDERS_LOCAL_Z = 2f;
        private static readonly Vector3 FlippedVector3One = new Vector3(-1, 1, 1);

        [SerializeField]
        private string[] _animationNames;

        /// <summary>
        /// Kept across Play calls, so the first pick of a new run also avoids the last name of the
        /// previous run.
        /// </summary>
        private string _currentAnimName;
        private Animator _animator;

        private Vector3 _itemTopLeft;
        private Vector3 _itemBotRight;
        /// <summary>
        /// Its y raises the bottom edge of the area and every placed y.
        /// </summary>
        private Vector3 _builderSpriteSize;

        private ItemContainerBase _currentItem;

        [SerializeField]
        private float _onePirateAnimationTime = 0.5f;
        [SerializeField]
        private int _numberOfLoops = 5;
        
        protected void Awake()
        {
            _animator = GetComponent<Animator>();
            var sr = GetComponent<SpriteRenderer>();
            _builderSpriteSize = sr.sprite.bounds.max;
        }

        public void Play(ItemContainerBase item)
        {
            _currentItem = item;
            SetupTopBottomPositions();
            gameObject.SetActive(true);
            JellyServiceLocator.CoroutineService.StartCoroutine(PlayBuildAnimation());
        }

        private IEnumerator PlayBuildAnimation()
        {
            for (int i = 0; i < _numberOfLoops; ++i)
            {
                string animName = GetRandomAnimName();
                // The comparison ignores case. On the first pass _currentAnimName is null, Equals
                // returns false and no reroll happens.
                while (_animationNames.Length > 1 && animName.Equals(_currentAnimName, System.StringComparison.OrdinalIgnoreCase))
                {
                    animName = GetRandomAnimName();
                }

                _currentAnimName = animName;
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }
                    _animator.Play(_currentAnimName);

                LocatePirateAnimation();
                // Each clip gets _onePirateAnimationTime seconds before the next replaces it, and
                // Stop follows the last wait.
                yield return new WaitForSeconds(_onePirateAnimationTime);
            }
            Stop();
        }

        private void SetupTopBottomPositions()
        {
            // For item bounds x -3..3, y -1..4 and a builder max y of 1, top-left is (-3,4) and
            // bottom-right is (3,0).
            _itemTopLeft = Vector3.up * _currentItem.Sprite.GetBounds().max.y + Vector3.right * _currentItem.Sprite.GetBounds().min.x;
            _itemBotRight = Vector3.up * (_currentItem.Sprite.GetBounds().min.y + _builderSpriteSize.y) + Vector3.right * _currentItem.Sprite.GetBounds().max.x;
        }

        private void Stop()
        {
            _animator.StopPlayback();
            gameObject.SetActive(false);
        }

        private void LocatePirateAnimation()
        {
            float randomX = Random.Range(_itemBotRight.x, _itemTopLeft.x);
            // In that example the range before the offset is 0 to 2, which becomes 1 to 3 after
            // adding the builder height.
            float randomY = Random.Range(_itemBotRight.y, (_itemTopLeft.y + _itemBotRight.y) / 2f) + _builderSpriteSize.y;

            // The midpoint of the x range splits the sides, so x above 0 faces right in the
            // example.
            bool isOnRightSide = randomX > (_itemTopLeft.x + _itemBotRight.x) / 2;

            _animator.transform.localScale = isOnRightSide ? Vector3.one : FlippedVector3One; //default has bucket on left side

            _animator.transform.localPosition = new Vector3(randomX, randomY, BUILDERS_LOCAL_Z);

            // Tilt is 0 to 29 degrees, signed by side.
            _animator.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 30) * (isOnRightSide ? 1 : -1));
        }

        private string GetRandomAnimName()
        {
            // The int overload excludes the upper bound, so indexes stay below the array length.
            int randomIndex = Random.Range(0, _animationNames.Length);
            return _animationNames[randomIndex];
        }
    }
}
