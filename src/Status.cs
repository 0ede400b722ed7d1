using UnityEngine;

/// <summary>
/// Lists status values; walk is zero, so it is the default.
/// </summary>
public enum Status
{
    walk,
    sit,
    auction,
    bergain,
    stuff,
    none
}
