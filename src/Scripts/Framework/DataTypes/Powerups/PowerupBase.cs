/*
 * Shared base for powerups that copies name, description, premium item id and store position from
 * server data. It tracks whether the powerup is active and raises Activated with the powerup type
 * on activation. Instances sort by store position through CompareTo. Subclasses set Type in their
 * own constructors, which run after this one.
 */
using System;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    public abstract class PowerupBase : IComparable, IDisposable
    {
        public event Action<PowerupType> Activated;

        public string Name { get; set; }
        public string Description { get; set; }
        public PowerupType Type { get; set; }
        /// <summary>
        /// Only this class and its subclasses can change it, and TimedPowerup and DoubleHitPowerup
        /// clear it.
        /// </summary>
        public bool IsActive { get; protected set; }
        public string PremiumItemID { get; private set; }
        public int LocationAtStore { get; private set; }


        protected PowerupBase(PowerupServerData data)
        {
            Description = data.Description;
            Name = data.PowerupName;
            PremiumItemID = data.PremiumItemID;
            LocationAtStore = data.IndexAtStore;
        }

        public virtual void Activate()
        {
            IsActive = true;
            InvokeActivatedEvent();
        }

        protected void InvokeActivatedEvent()
        {
              Activated.SafeInvoke(Type);
        }
        
        public int CompareTo(object powerup)
        {
            // A null argument sorts after this instance.
            if(powerup == null)
            {
                return 1;
            }

            PowerupBase other = powerup as PowerupBase;
            if(other == null)
            {
                throw new ArgumentException("Object is not a Powerup");
            }
            // For example, store positions 2 and 5 give a negative result, so position 2 comes
            // first.
            return LocationAtStore.CompareTo(other.LocationAtStore);
        }

        
        /// <summary>
        /// Empty here; TimedPowerup overrides it to detach its per-second handler.
        /// </summary>
        public virtual void Dispose()
        {
                
        }
    }
}
