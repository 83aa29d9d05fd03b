/*
 * Holds serializable data for one level, its towers and each tower's wall circle, which
 * PlayerData.Save writes as JSON.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelConfig
{
    public int level;
    public int towerCount;
    public Color color1, color2;
    public int floorObjectIndex1, floorObjectIndex2;
    public TowerConfig[] towerConfig;
    /// <summary>
    /// One yaw step in degrees per tower, the same length as towerConfig.
    /// </summary>
    public int[] towerAngle;
}

[Serializable]
public class TowerConfig
{
    public int floorCount;
    public bool isChest;
    public Color color1, color2;
    public int floorObjectIndex1, floorObjectIndex2;
    public int stage;
    public CircleConfig circle1;
}

[Serializable]
public class CircleConfig
{
    /// <summary>
    /// Four slots at 90 degree steps; -1 means empty, and any other value picks a wall prefab
    /// modulo the prefab count.
    /// </summary>
    public int[] wallIndexes;
    public int moveModeIndex;
}
