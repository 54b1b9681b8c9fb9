/*
 * A mouse-down over the collider, seen through the tk2d camera, shrinks the sprite and opens the
 * app's store page. The scale comes back after half a second.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class PreloaderUpdateButton : MonoBehaviour {
	tk2dSprite _sprite;

	private void Awake() {
		_sprite = GetComponent<tk2dSprite>();
	}

	private void Update() {
		RaycastHit hitInfo;
		if (Input.GetMouseButtonDown(0) && GetComponent<Collider>().Raycast(tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hitInfo, Mathf.Infinity)) {
			_sprite.scale = Vector3.one * 0.9f;
			ExternalLinkManager.OpenAppInStore();
			// The method is called by its name string, so renaming Depress would stop the scale
			// from resetting.
			Invoke("Depress", 0.5f);
		}
	}

	private void Depress() {
		_sprite.scale = Vector3.one;
	}
}
