/*
 * Scrolls the renderer's main texture by setting its offset each frame to elapsed game time times
 * the per-axis speeds.
 */
using UnityEngine;


public class MaterialOffsetModifier : MonoBehaviour
{
    public float XSpeed;
    public float YSpeed;

    private string _materialName;

    private Vector2 _offsets;

    void Start()
    {
        _offsets = new Vector2(0, 0);
    }

    void Update()
    {
        _offsets.x = Time.time * XSpeed;
        _offsets.y = Time.time * YSpeed;

        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", _offsets);
    }
}
