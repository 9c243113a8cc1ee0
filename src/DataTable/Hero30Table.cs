/// <summary>
/// Serializable save record holding counters and a HeroTable.
/// </summary>
[System.Serializable]
public class Hero30Table : BaseTable
{
    public int goldNum;
    public int goldOre;
    public int days;
    public int beardLevel;
    public int totalPower;

    public HeroTable hero;
}
