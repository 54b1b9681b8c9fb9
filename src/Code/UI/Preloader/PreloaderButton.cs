/*
 * Turns a box collider into a mouse-driven button that raycasts through a given camera. A press
 * over the collider shrinks Sprites to 90%. A release over it restores the scale and sends
 * FunctionName to Target. A release anywhere else only restores the scale, and after TimeOut the
 * button ignores all input.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class PreloaderButton : MonoBehaviour {
	public GameObject Target;
	public string FunctionName;
	public Camera Raycaster;
	public Transform Sprites;

	private Vector3 _originalSpriteScale;
	private bool _pressed;
	private bool _countingDown;

	private void Awake() {
		_originalSpriteScale = Sprites.localScale;
	}

	private void Update() {
		bool buttonPressed = Input.GetMouseButtonDown(0);
		bool buttonReleased = Input.GetMouseButtonUp(0);
		// Only frames with a press or release edge are handled, and none at all once TimeOut has
		// run.
		if ((!buttonPressed && !buttonReleased) || _countingDown) {
			return;
		}

		RaycastHit hitInfo;
		// The ray is tested against this object's collider only, so other objects in front do not
		// block it.
		if (GetComponent<Collider>().Raycast(Raycaster.ScreenPointToRay(Input.mousePosition), out hitInfo, Mathf.Infinity)) {
			if (buttonPressed && !_pressed) {
				Pressed();
				return;
			}
			// This is a release over the button after a press here, and it fires the action.
			if (_pressed) {
				Released();
				return;
			}
		}

		// A release off the button cancels the press without sending any message.
		if (buttonReleased) {
			_pressed = false;
			Sprites.localScale = _originalSpriteScale;
		}
	}

	private void Pressed() {
		_pressed = true;
		Sprites.localScale = _originalSpriteScale * 0.9f;
	}

	private void Released() {
		_pressed = false;
		Sprites.localScale = _originalSpriteScale;

		if (Target != null && !string.IsNullOrEmpty(FunctionName)) {
			// With RequireReceiver, Unity reports an error if no component on Target has the
			// method.
			Target.SendMessage(FunctionName, SendMessageOptions.RequireReceiver);
		}
	}

	public void TimeOut(int time) {
		// Nothing shown clears this flag, so the button stays inert from now on.
		_countingDown = true;
	}
}
