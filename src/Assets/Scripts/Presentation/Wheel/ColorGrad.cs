using UnityEngine;

public class ColorGrad : MonoBehaviour
{
    [SerializeField]
    private Renderer _rend;

    private float minX = 0;
    [SerializeField]
    private float _speed = 1f;
    private float maxX = 0.3f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        var vec = _rend.material.GetVector("_HSVAAdjust");
        var x = Mathf.Lerp(minX, maxX, (Time.time % _speed) / _speed);
        vec.x = x;
        _rend.material.SetVector("_HSVAAdjust", vec);
    }
}
