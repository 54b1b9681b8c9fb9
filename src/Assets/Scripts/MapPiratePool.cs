using System.Collections.Generic;
using UnityEngine;

public class MapPiratePool : MonoBehaviour
{
    public MapPirate PiratePrefab;

    private readonly Stack<MapPirate> _freePirates = new Stack<MapPirate>();

    public MapPirate GetPirate()
    {
        MapPirate pirate = _freePirates.Count > 0 ? _freePirates.Pop() : Instantiate(PiratePrefab);
        pirate.gameObject.SetActive(true);
        return pirate;
    }

    public void ReturnPirate(MapPirate pirate)
    {
        pirate.CurrentState = MapPirate.PirateState.Standby;
        pirate.transform.parent = transform;
        pirate.gameObject.SetActive(false);
        _freePirates.Push(pirate);
    }
}
