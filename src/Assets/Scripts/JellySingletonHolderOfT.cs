using UnityEngine;

public class JellySingletonHolder<T> : JellySingletonHolder<T, T> where T : MonoBehaviour
{
}
