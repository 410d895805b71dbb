/*
 * Counts summons per side while a match runs. AddSummonCounter registers a spawned character by
 * SummonName and, for the player, counts live summons per SummonKey. ReduceSummonCounter records a
 * death in the opposite side's kill list and releases the spawn entry and count. IsValidSpwan
 * compares the player's live count for a key against that key's limit, and CalculatePVPAward turns
 * the two kill-list sizes into a score.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks units spawned and killed per side for summon limits and versus scoring.
/// </summary>
public class UnitCounter
{
    private string[] summonHeroKey;
    /// <summary>
    /// Limit per summon key; keys absent here have no limit.
    /// </summary>
    private Dictionary<string, int> restrictSummonDict;
    /// <summary>
    /// Live player summons per SummonKey. A key is removed when its count reaches zero.
    /// </summary>
    private Dictionary<string, int> playerSummonDict;
    /// <summary>
    /// Spawn and kill dictionaries are keyed by SummonName, which must be unique among a side's
    /// live units.
    /// </summary>
    private Dictionary<string, Character> playerSpawnList;
    private Dictionary<string, Character> enemySpawnList;
    private Dictionary<string, Character> playerKillList;
    private Dictionary<string, Character> enemyKillList;

    private int playerSummonCount;
    private int enemySummonCount;

    /// <summary>
    /// Leaves summonHeroKey null and the limit table empty, so every summon is valid unless
    /// RestictSummonDict is assigned later.
    /// </summary>
    public UnitCounter()
    {
        restrictSummonDict = new Dictionary<string, int>();
        playerSummonDict = new Dictionary<string, int>();

        playerSpawnList = new Dictionary<string, Character>();
        enemySpawnList = new Dictionary<string, Character>();
        playerKillList = new Dictionary<string, Character>();
        enemyKillList = new Dictionary<string, Character>();

        playerSummonCount = 0;
        enemySummonCount = 0;
    }

    public UnitCounter(string[] summonHeroKey)
    {
        restrictSummonDict = new Dictionary<string, int>();
        playerSummonDict = new Dictionary<string, int>();

        playerSpawnList = new Dictionary<string, Character>();
        enemySpawnList = new Dictionary<string, Character>();
        playerKillList = new Dictionary<string, Character>();
        enemyKillList = new Dictionary<string, Character>();

        playerSummonCount = 0;
        enemySummonCount = 0;

        this.summonHeroKey = summonHeroKey;
        SetupRestrictSummonDict();
    }

    public Dictionary<string, Character> EnemyKillList { 
        get { return enemyKillList; }
        set { enemyKillList = value; }
    }

    public Dictionary<string, Character> PlayerKillList {
        get { return playerKillList; }
        set { playerKillList = value; }
    }
    
    public int EnemySummonCount {
        get { return enemySummonCount; }
        set { enemySummonCount = value; }
    }

    public int PlayerSummonCount
    {
        get { return playerSummonCount; }
        set { playerSummonCount = value; }
    }

    public string[] SummonHeroKey
    {
        get { return summonHeroKey; }
        set { summonHeroKey = value; }
    }

    public Dictionary<string, Character> EnemySpawnList
    {
        get { return enemySpawnList; }
        set { enemySpawnList = value; }
    }

    public Dictionary<string, Character> PlayerSpawnList
    {
        get { return playerSpawnList; }
        set { playerSpawnList = value; }
    }

    public Dictionary<string, int> PlayerSummonDict
    {
        get { return playerSummonDict; }
        set { playerSummonDict = value; }
    }

    public Dictionary<string, int> RestictSummonDict
    {
        get { return restrictSummonDict; }
        set { restrictSummonDict = value; }
    }

    private void SetupRestrictSummonDict()
    {
        // Each hero key gets a limit of 1, as does "Haagenti". A repeated key, or "Haagenti" in
        // the array, makes Add throw.
        foreach(string heroKey in summonHeroKey)
        {
            restrictSummonDict.Add(heroKey, 1);
        }
        restrictSummonDict.Add("Haagenti", 1);
    }

    public bool IsValidSpwan(string summonKey)
    {
        bool validsummon = true;
        // For example, a limit of 1 for "Hero1" with one live "Hero1" gives 1 <= 1, so a second is
        // refused. Once that unit dies its key is removed and summoning is valid again.
        if(restrictSummonDict.ContainsKey(summonKey) 
            && playerSummonDict.ContainsKey(summonKey)
            && restrictSummonDict[summonKey] <= playerSummonDict[summonKey])
        {
            validsummon = false;
        }
        return validsummon;
    }

    public bool AddSummonCounter(Character character)
    {
        if (character.UnitOwner == UnitOwner.Player)
        {
            // Add throws if a live player unit with the same SummonName is already registered.
            playerSpawnList.Add(character.SummonName, character);
            if (playerSummonDict.ContainsKey(character.SummonKey))
            {
                playerSummonDict[character.SummonKey]++;
            }
            else
            {
                playerSummonDict.Add(character.SummonKey, 1);
            }
            playerSummonCount++;
        }
        else
        {
            // Enemy spawns are counted but have no per-key tally, so limits apply only to the
            // player.
            enemySpawnList.Add(character.SummonName, character);
            enemySummonCount++;
        }

        return true;
    }

    public bool ReduceSummonCounter(Character character)
    {
        // A dead player unit counts as a kill for the enemy side and goes into enemyKillList; a
        // dead enemy goes into playerKillList.
        if (character.UnitOwner == UnitOwner.Player)
        {
            
            // A repeated name overwrites the earlier entry, so each name counts once in the award.
            if (!enemyKillList.ContainsKey(character.SummonName))
            {
                enemyKillList.Add(character.SummonName, character);
            }
            else
            {
                enemyKillList[character.SummonName] = character;
            }

            // Counts drop only while the unit is still listed as spawned, so a second death report
            // for the same name changes nothing.
            if (playerSpawnList.ContainsKey(character.SummonName))
            {
                playerSpawnList.Remove(character.SummonName);
                if (playerSummonDict.ContainsKey(character.SummonKey))
                {
                    playerSummonDict[character.SummonKey]--;

                    // Removing the key at zero keeps ContainsKey in IsValidSpwan false for keys
                    // with no live units.
                    if (playerSummonDict[character.SummonKey] == 0)
                    {
                        playerSummonDict.Remove(character.SummonKey);
                    }
                }
                else
                {
                    Assertion.Assert(false, "Dead Unit " + character.SummonName + " cant find in Summon Dict");
                }
            }
        }
        else
        {
			UnityEngine.Debug.Log("playerKillList add " + character.SummonName );
			if (!playerKillList.ContainsKey(character.SummonName))
			{
				playerKillList.Add(character.SummonName, character);
			}
			else
			{
				playerKillList[character.SummonName] = character;
			}
            if (enemySpawnList.ContainsKey(character.SummonName))
            {
                enemySpawnList.Remove(character.SummonName);
            }
        }
        return true;
    }

    #region calculation award point at the end of PVP game
    public int CalculatePVPAward(UnitOwner unitOwner)
    {
        // Index 0 holds the player's kill count and index 1 the enemy's.
        List<int> spawnCounter = new List<int>();
        int count=0;
        foreach (KeyValuePair<string, Character> kvp in playerKillList)
        {
            count++;
        }
        spawnCounter.Add(count);

        count = 0;
        foreach (KeyValuePair<string, Character> kvp in enemyKillList)
        {
            count++;
        }
        spawnCounter.Add(count);
       

        if (unitOwner == UnitOwner.Player)
        {
            // The award is the kill lead and is never negative. For example, 7 player kills
            // against 4 gives the player 3 and the enemy 0.
            return Mathf.Max(0, spawnCounter[0] - spawnCounter[1]);
        }
        else
        {
            return Mathf.Max(0, spawnCounter[1] - spawnCounter[0]);
        }
    }
    #endregion
}
