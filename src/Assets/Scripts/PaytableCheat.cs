using UnityEngine;

public class PaytableCheat : MonoBehaviour
{
    public GameObject[] CheatButtons;
}
