/*
 * Serializable holder of string lists; each list starts empty, so a new instance never has a null
 * list before data is loaded into it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BaseSysConfig
{
    public List<string> sentence = new List<string>();
    public List<string> qualityColorList = new List<string>();
    public List<string> speedDescList = new List<string>();
    public List<string> moraleAndLuckyDesckList = new List<string>();
    public List<string> talentDescList = new List<string>();
    public List<string> numberDescList = new List<string>();
    public List<string> luckyDescList = new List<string>();
    public List<string> bigPointDiffDesc = new List<string>();
    public List<string> beansDesc = new List<string>();
}
