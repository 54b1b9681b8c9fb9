using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject]
public class PlayerIsland : IEnumerable<IslandItem>, IComparable<PlayerIsland>
{
    public int Level;
    public IslandItem Building;
    public IslandItem Animal;
    public IslandItem Ship;
    public IslandItem Nature;
    public IslandItem Artifact;

    public IslandItem this[IslandItemType type]
    {
        get
        {
            switch (type)
            {
                case IslandItemType.Building: return Building;
                case IslandItemType.Animals: return Animal;
                case IslandItemType.Ships: return Ship;
                case IslandItemType.Nature: return Nature;
                default: return Artifact;
            }
        }
    }

    public int GetItemBalance()
    {
        int balance = 0;
        foreach (IslandItem item in this)
        {
            balance += item.Level;
        }
        return balance;
    }

    public IEnumerator<IslandItem> GetEnumerator()
    {
        foreach (IslandItemType type in new[] { IslandItemType.Building, IslandItemType.Animals, IslandItemType.Ships, IslandItemType.Nature, IslandItemType.Artifacts })
        {
            if (this[type] != null)
            {
                yield return this[type];
            }
        }
    }

    public int CompareTo(PlayerIsland other)
    {
        return other == null ? 1 : Level.CompareTo(other.Level);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public override string ToString()
    {
        return string.Format("Level = {0}, Building = {1}, Animal = {2}, Ship = {3}, Nature = {4}, Artifact = {5}", Level, Building, Animal, Ship, Nature, Artifact);
    }
}
