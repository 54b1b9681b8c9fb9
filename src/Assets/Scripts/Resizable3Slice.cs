using UnityEngine;

public class Resizable3Slice : MonoBehaviour
{
}
