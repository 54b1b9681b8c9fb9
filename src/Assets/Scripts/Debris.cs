/*
 * Sets debris on the terrain under its parent. SetPosition casts a ray down from five units above
 * the parent against layer 15, places the object at the hit raised by islandScale * Yoffset, and
 * tilts its up axis to the average of that normal and up to four more normals sampled one unit
 * forward, back, left and right.
 */
using UnityEngine;

public class Debris : MonoBehaviour
{
	public Vector3 Size = new Vector3(0.65f, 0.65f, 0.65f);

	public float Yoffset = 0.2f;

	private Transform _transform;

    private bool _initialized;

	private void Start()
	{
        Initialize();
	}

    /// <summary>
    /// The guard lets SetPosition run before Start and still cache the transform and apply the
    /// scale only once.
    /// </summary>
    private void Initialize()
    {
        if (_initialized)
            return;

        _initialized = true;
        _transform = this.transform;
        _transform.localScale = this.Size;
	}

	public void SetPosition(float islandScale)
	{
        Initialize();

		// Clearing the local rotation makes _transform.up match the parent, so the side rays below
		// point straight down.
		_transform.localPosition = Vector3.zero;
		_transform.localEulerAngles = Vector3.zero;

	    RaycastHit info;
		Transform trans = this.transform.parent;

		if (Physics.Raycast(trans.position + trans.up*5.0f, -trans.up, out info, Mathf.Infinity, 1 << 15)) //layer 15 terrain
		{
			if (info.collider.gameObject.layer == 15)
			{
				Vector3 point = info.point;
				// For example, islandScale 2 with the default offset raises the debris by 0.4.
				point.y += islandScale * Yoffset;

				_transform.position = point;

				int units = 1;

				Vector3 normal = info.normal;

				Vector3[] list = { trans.forward, -trans.forward, -trans.right, trans.right };

				foreach (Vector3 v in list)
				{
					Vector3 start = v + point + (trans.up*5.0f);
					if (Physics.Raycast(start, -_transform.up*10f, out info, Mathf.Infinity, 1 << 15))
					{
						if (info.collider.gameObject.layer == 15)
						{
							normal += info.normal;
							units++;
						}
					}
				}

				// The averaged normal smooths the tilt over uneven ground. With the centre hit and
				// four side hits, the sum is divided by 5.
				_transform.up = normal / units;
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
	}
}
