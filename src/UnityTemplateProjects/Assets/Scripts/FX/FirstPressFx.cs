/*
 * A coroutine plays the attached particle system with its children, waits for the system's
 * duration, then destroys the whole GameObject.
 */
using System.Collections;
using UnityEngine;

public class FirstPressFx : MonoBehaviour
{
    public IEnumerator Play()
    {
        GetComponent<ParticleSystem>().Play(true);
        yield return new WaitForSeconds(GetComponent<ParticleSystem>().duration);
        Object.Destroy(gameObject);
    }
}
