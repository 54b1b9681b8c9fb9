/*
 * An empty MonoBehaviour with no fields, state or behaviour of its own.
 */
using UnityEngine;

public class CashKingDust : MonoBehaviour 
{
}
