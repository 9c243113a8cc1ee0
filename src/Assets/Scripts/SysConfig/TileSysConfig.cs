/*
 * Serializable record of an integer id plus a Terrain field and an EvdeRoEvent field.
 */
using System;


[Serializable]
public class TileSysConfig
{
    public int id;
    public Terrain t;
    public EvdeRoEvent g;
}
