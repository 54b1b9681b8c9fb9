/*
 * Holds the object at its starting world height each frame, while its X and Z positions can still
 * change.
 */
using UnityEngine;

public class FrontWaterBinding : MonoBehaviour
{
	private float _initialYaxis;
	private void Start()
	{
		_initialYaxis = transform.position.y;
	}

	private void Update()
	{
		if (transform.position.y == _initialYaxis)
		{
			return;
		}

		var newPos = transform.position;

		newPos.y = _initialYaxis;

		transform.position = newPos;
	}
}
