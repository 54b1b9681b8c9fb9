/*
 * Keeps the cyclic sequence of powerup icons to show. A permanent default spin cap entry sits at
 * index zero, followed by one entry per added powerup type, newest first. MoveNext steps through
 * the list with wraparound and raises NewLoopStarted when it comes back to the default entry.
 * Adding or removing an entry resets the position to the default and raises the matching event.
 */
using System;
using System.Collections.Generic;
using MideRel.Extensions;


namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    public class PowerupsCarousel
    {
        public event Action NewLoopStarted;
        public event Action PowerupAdded;
        public event Action PowerupRemoved;

        private readonly IList<PowerupIconItem> _internalList = new List<PowerupIconItem>();
        /// <summary>
        /// Index of the entry MoveNext last returned; zero is the default entry.
        /// </summary>
        private int _currentPowerupIndex;

        public PowerupsCarousel()
        {
            _internalList.Add( new PowerupIconItem( true, PowerupType.SpinCap ) );
        }

        public int AddPowerup(PowerupType powerup)
        {
            // Returns -1 and raises nothing when the type is already present as a non-default
            // entry.
            if(Contains(powerup))
            {
                return -1;
            }

            PowerupIconItem item = new PowerupIconItem(false, powerup);
            // Inserting at 1 keeps the default first and puts the newest powerup next; adding A
            // and then B gives default, B, A.
            _internalList.Insert(1, item);
            _currentPowerupIndex = 0;
            PowerupAdded.SafeInvoke();

            return _currentPowerupIndex;
        }

        public void Remove(PowerupType type)
        {
            // The default entry is never removed, and GetIndexOf can't return it anyway.
            if(_internalList.Count == 1)
            {
                return;
            }
            int index = GetIndexOf(type);

            if(index < 0)
            {
                return;
            }

            _internalList.RemoveAt(index);
            _currentPowerupIndex = 0;
            PowerupRemoved.SafeInvoke();
        }

        public void Reset()
        {
            // From position 1, the next MoveNext yields (1 + 1) % count. With two entries that
            // wraps to the default and raises NewLoopStarted, and with three it returns index 2.
            _currentPowerupIndex = 1;
        }

        public PowerupIconItem MoveNext()
        {
            // With only the default present, the default is returned and no loop event fires.
            if(_internalList.Count == 1)
            {
                return _internalList[0];
            }

            int oldIndex = _currentPowerupIndex;
            _currentPowerupIndex = (_currentPowerupIndex + 1) % ( _internalList.Count );
            int currentIndex = _currentPowerupIndex;

            // With three entries, index 2 moves to (2 + 1) % 3 = 0, so the event fires; moving on
            // from 0 after an add or remove does not fire it.
            bool isNewLoopStarted = oldIndex > 0 && currentIndex == 0;
            if(isNewLoopStarted)
            {
                NewLoopStarted.SafeInvoke();
            }

            return _internalList[_currentPowerupIndex];
        }

        private int GetIndexOf(PowerupType type)
        {
            if(_internalList.Count == 1)
            {
                return -1;
            }

            // Starts at 1 to skip the default entry.
            for(int i = 1; i < _internalList.Count; i++)
            {
                PowerupIconItem item = _internalList[i];
                if(item.Type == type && !item.IsDefault)
                {
                    return i;
                }
            }

            return -1;
        }

        private bool Contains(PowerupType type)
        {
            foreach(PowerupIconItem item in _internalList)
            {
                if(item.Type == type && !item.IsDefault)
                {
                    return true;
                }
            }

            return false;
        }

        public class PowerupIconItem
        {
            public PowerupIconItem(bool isDefault, PowerupType type)
            {
                IsDefault = isDefault;
                Type = type;
            }

            public bool IsDefault { get; private set; }

            public PowerupType Type { get; private set; }
        }
    }
}
