using UnityEngine;

public abstract class JellySingleton<TInterface, TConcrete> : JellySingletonHolder<TInterface, TConcrete> where TConcrete : MonoBehaviour, TInterface
{
    private bool _isInitialized;

    public abstract void Init();

    internal void InitOnce()
    {
        if (_isInitialized)
        {
            return;
        }

        _isInitialized = true;
        Init();
    }
}
