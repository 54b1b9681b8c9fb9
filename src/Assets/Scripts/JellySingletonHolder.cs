using UnityEngine;

public class JellySingletonHolder<TInterface, TConcrete> : MonoBehaviour where TConcrete : MonoBehaviour, TInterface
{
    #region Private Static Fields

    private static TConcrete _instance;

    #endregion

    #region Public Static Properties

    public static TInterface Instance
    {
        get
        {
            if (_instance == null)
            {
                TConcrete found = FindObjectOfType<TConcrete>();
                if (found != null)
                {
                    SetInstance(found);
                }
            }

            return _instance;
        }
    }

    #endregion

    #region Private Static Methods

    private static void SetInstance(TConcrete instance)
    {
        if (_instance == instance)
        {
            return;
        }

        _instance = instance;
        var singleton = instance as JellySingleton<TInterface, TConcrete>;
        if (singleton != null)
        {
            singleton.InitOnce();
        }
    }

    #endregion

    #region Unity Messages

    protected virtual void Awake()
    {
        if (_instance == null)
        {
            SetInstance(this as TConcrete);
        }
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    #endregion
}
