/*
 * Serializable record of a CipherType, an initially empty key list and an award.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CipherSysConfig
{
    public string name; //密码名称
    public CipherType type;
    public List<string> keys = new List<string>();
    public int award;
}
