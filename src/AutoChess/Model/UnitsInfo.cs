/*
 * Defines the configuration asset that holds a list of unit definitions and a price per unit
 * rarity.
 */
using System.Collections.Generic;
using UnityEngine;
using AutoChess.Model;

namespace AutoChess.Model
{
    [CreateAssetMenu(fileName = "NewUnitsInfo", menuName = "Configs/UnitsInfo", order = 0)]
    public class UnitsInfo: ScriptableObject
    {
        public List<PriceInfo> prices = new List<PriceInfo>();
        public List<UnitDef> units = new List<UnitDef>();
    }

    [System.Serializable]
    public class PriceInfo
    {
        public UnitRarity unitRarity;
        public int price;
    }
}
