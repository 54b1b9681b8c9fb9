using UnityEngine;

namespace PirateKings.Assets.Scripts.GUI.VirtualItemList
{
    public abstract class VirtualListItemView<T> : MonoBehaviour
    {
        public T Data { get; private set; }

        public virtual void Refresh(T data)
        {
            Data = data;
        }
    }
}
