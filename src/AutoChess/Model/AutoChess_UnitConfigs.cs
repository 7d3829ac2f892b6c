/*
 * Serializable unit data. UnitDef assets hold a unit's identity, merge count, timings, ranges, and
 * per-level stats and prefabs. UnitParams and UnitParam carry the stats, and their copy
 * constructors build independent copies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AutoChess.Model
{
[System.Serializable]
public class UnitParam
{
    public UnitParamType paramType;
    public int           value;

    public UnitParam(UnitParam copy)
    {
        paramType = copy.paramType;
        value = copy.value;
    }
}

[System.Serializable]
public class UnitParams
{
    public int                  health = 10;
    public int                  damage = 1;
    public int                  defence;
    public List<UnitParam>      additionalParams = new List<UnitParam>();

    /// <summary>
    /// Deep copy: each extra param is copied into this object's own list, so edits to the copy
    /// leave the source unchanged.
    /// </summary>
    public UnitParams(UnitParams copy)
    {
        health = copy.health;
        defence = copy.defence;
        damage = copy.damage;
        for (int i = 0; i < copy.additionalParams.Count; i ++)
        {
            additionalParams.Add(new UnitParam(copy.additionalParams[i]));
        }
    }
}

[CreateAssetMenu(fileName = "NewUnitDef", menuName = "Configs/UnitDef", order = 0)]
public class UnitDef : ScriptableObject
{
    public string           unitId;
    public UnitType         unitType;
    public UnitRace         unitRace;
    public UnitRarity       unitRarity;
    /// <summary>
    /// Game merges this many equal on-board units into one, and multiplies sell prices by this
    /// value once per level.
    /// </summary>
    public int              numberToLevelUp = 3;
    public float            attackCooldown = 1.0f;
    public int              moveDistance = 3;
    public int              attackDistance = 1;
    /// <summary>
    /// Indexed by unit level, 0 to 2; levels past the last entry reuse it. Must not be empty.
    /// </summary>
    public List<UnitParams> paramsPerLevel = new List<UnitParams>();
    /// <summary>
    /// Game clamps the level to the last entry here as well; an empty list would leave no valid
    /// index.
    /// </summary>
    public List<GameObject> prefabsPerLevel = new List<GameObject>();
}
}
