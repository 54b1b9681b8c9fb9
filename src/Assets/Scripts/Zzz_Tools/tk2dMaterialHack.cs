/*
 * Puts the override material on the renderer at start, then removes this component either way.
 */
using UnityEngine;

public class tk2dMaterialHack : MonoBehaviour
{
    public Material OverrideMaterial;

    void Start()
    {
        if (GetComponent<Renderer>() == null || OverrideMaterial == null)
        {
            Destroy(this);
            return;
        }

        GetComponent<Renderer>().material = OverrideMaterial;
        Destroy(this);
    }
}
