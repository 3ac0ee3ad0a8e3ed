/*
 * Stores progress in PlayerPrefs. Each level has a JSON record under "level" plus its number,
 * holding the best star count and the collected diamond indexes. Integer keys hold the tunnel,
 * speed and tile buff counts, gems, current level, buff button and total stars. Each getter first
 * writes a default for a missing key: 3 for the buffs, 15 gems, level 1, otherwise 0. Buff, gem
 * and level setters add a delta to the stored value, while the buff button and total star setters
 * only ever raise it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataSave 
{
    public static int firstBuffCount = 3;

    [SerializeField]
    public struct LevelSaveData
    {
        public List<int> diamond;
        public int star;
    }

    public static void JsonSave(int levelCount, int star, List<int> diamondIndex)
    {
        // Saving starts from the stored record, or a fresh one, so the star value stays a best
        // score and diamonds build up across runs.
        LevelSaveData levelData = JsonLoad(levelCount);

        if (star > levelData.star)
        {
            // The total is adjusted by the improvement: total 10, old best 1, new 3 gives 10 - 1 +
            // 3 = 12.
            int tempTotalStar = GetTotalStarCount() - levelData.star;
            levelData.star =star;
            tempTotalStar += star;
            SetTotalStarCount(tempTotalStar);
        }
        
        // Every given index is appended as is; duplicates are not filtered out.
        foreach (int index in diamondIndex)
        {
            levelData.diamond.Add(index);
        }
        
        string dataSave = JsonUtility.ToJson(levelData);
        PlayerPrefs.SetString("level" + levelCount,dataSave);
    }

    public static LevelSaveData JsonLoad(int levelCount)
    {
        LevelSaveData loadData;
        if(PlayerPrefs.HasKey("level"+levelCount))
        {
            loadData = JsonUtility.FromJson<LevelSaveData>(PlayerPrefs.GetString("level" + levelCount));
        }
        else
        {
            // A level never saved loads as zero stars with an empty diamond list.
            loadData.star = 0;
            loadData.diamond = new List<int>();
        }
        return loadData;
    }

    public static int GetTunnelCount()
    {
        if(PlayerPrefs.HasKey("tunnel"))
        {
            return PlayerPrefs.GetInt("tunnel");
        }
        else
        {
            PlayerPrefs.SetInt("tunnel", firstBuffCount);
            return firstBuffCount;
        }
    }

    public static void SetTunnelCount(int count)
    {
        // The clamp applies only when the stored count is already 0: from 0 a delta of -1 stores
        // 0, from 1 it stores 0 as well.
        if (GetTunnelCount() == 0 && count < 0)
            count = 0;
        PlayerPrefs.SetInt("tunnel", GetTunnelCount() + count);
    }

    public static int GetSpeedCount()
    {
        if (PlayerPrefs.HasKey("speed"))
        {
            return PlayerPrefs.GetInt("speed");
        }
        else
        {
            PlayerPrefs.SetInt("speed", firstBuffCount);
            return firstBuffCount;
        }
    }

    public static void SetSpeedCount(int count)
    {
        if (GetSpeedCount() == 0 && count < 0)
            count = 0;
        PlayerPrefs.SetInt("speed", GetSpeedCount() + count);
    }

    public static int GetTileCount()
    {
        if (PlayerPrefs.HasKey("tile"))
        {
            return PlayerPrefs.GetInt("tile");
        }
        else
        {
            PlayerPrefs.SetInt("tile", firstBuffCount);
            return firstBuffCount;
        }
    }

    public static void SetTileCount(int count)
    {
        if (GetTileCount() == 0 && count < 0)
            count = 0;
        PlayerPrefs.SetInt("tile", GetTileCount() + count);
    }

    public static int GetGemCount()
    {
        if (PlayerPrefs.HasKey("gem"))
        {
            return PlayerPrefs.GetInt("gem");
        }
        else
        {
            PlayerPrefs.SetInt("gem", 15);
            return 15;
        }
    }

    public static void SetGemCount(int count)
    {
        // Unlike the buff setters, the gem setter has no clamp, so a large negative delta can take
        // the stored total below zero.
        PlayerPrefs.SetInt("gem", GetGemCount() + count);
    }

    public static int GetLevelCount()
    {
        if (PlayerPrefs.HasKey("levelCount"))
        {
            return PlayerPrefs.GetInt("levelCount");
        }
        else
        {
            PlayerPrefs.SetInt("levelCount", 1);
            return 1;
        }
    }

    public static void SetLevelCount(int count)
    {
        PlayerPrefs.SetInt("levelCount", GetLevelCount() + count);
    }

    public static int GetBuffButtonCount()
    {
        if (PlayerPrefs.HasKey("BuffButton"))
        {
            return PlayerPrefs.GetInt("BuffButton");
        }
        else
        {
            PlayerPrefs.SetInt("BuffButton", 0);
            return 0;
        }
    }

    public static void SetBuffButtonCount(int count)
    {
        // The stored value changes only when the new count is larger.
        if (GetBuffButtonCount() < count)
            PlayerPrefs.SetInt("BuffButton", count);
    }

    public static int GetTotalStarCount()
    {
        if (PlayerPrefs.HasKey("TotalStar"))
        {
            return PlayerPrefs.GetInt("TotalStar");
        }
        else
        {
            PlayerPrefs.SetInt("TotalStar", 0);
            return 0;
        }
    }

    public static void SetTotalStarCount(int count)
    {
        if (GetTotalStarCount() < count)
            PlayerPrefs.SetInt("TotalStar", count);
    }
}
