/*
 * Describes a run's starting body as a head prefab plus extra zooids. The default takes one of the
 * roster's heads at random and has no extras.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSetup
{
    public Zooid HeadPrefab { get; set; }
    public List<Zooid> ExtraStartingZooids { get; set; }

    public PlayerSetup()
    {
        ExtraStartingZooids = new List<Zooid>();
    }

    public static PlayerSetup GetDefault()
    {
        Zooid[] heads = ZooidRoster.GetAllZoidsOfType(ZooidType.Head);

        PlayerSetup playerSetup = new PlayerSetup();
        playerSetup.HeadPrefab = heads[Random.Range(0, heads.Length)];
        return playerSetup;
    }
}
