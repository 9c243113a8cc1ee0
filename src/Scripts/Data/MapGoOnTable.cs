/*
 * Groups a MapTable and a DataTable into one serializable record.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[System.Serializable]
public class MapGoOnTable : BaseTable {

    public MapTable           mapTable;
    public DataTable          dataTableGame;

}
