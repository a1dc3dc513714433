/*
 * Holds a position and name pair that CheckDuplicate reads in place of live minimap pins.
 */
using UnityEngine;

namespace ValheimGatherer.Core;

public struct PinCheckData
{
    public Vector3 Position;
    public string Name;

    public PinCheckData(Vector3 position, string name)
    {
        Position = position;
        Name = name;
    }
}
