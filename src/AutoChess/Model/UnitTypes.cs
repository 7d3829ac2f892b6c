namespace AutoChess.Model
{
    public enum UnitType
    {
        Warrior,
        Archer,
        Gunner,
    }

    public enum UnitRace
    {
        Human,
        Orc,
        Elf,
    }

    public enum UnitRarity
    {
        Normal,
        Rare,
        Legendary,
    }

    public enum UnitParamType
    {
        Armor,
        Evasion,
    }
}
