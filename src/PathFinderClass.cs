/*
 * Serializable JSON containers: Roads holds a list of Road entries, each pairing a source name
 * with a list of integers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

// A class to deserialize JSON to
[System.Serializable]
public class Road
{
    public string sourceName = string.Empty;
    public List<int> road = new List<int>();

    public Road() { }
}

[System.Serializable]
public class Roads
{
    public List<Road> roads = new List<Road>();

    public Roads() { }
}
