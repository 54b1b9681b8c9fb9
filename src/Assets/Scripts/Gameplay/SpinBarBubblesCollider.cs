/*
 * Declares an empty component that is marked to execute in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpinBarBubblesCollider : MonoBehaviour
{
}
