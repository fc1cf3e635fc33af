/*
 * Reads defense level rows from a binary stream and keeps them in a static table keyed by id.
 * Parse reads a row count and then calls ParseData once per row. Every field must be read in the
 * exact order and width it was written with, because one misread shifts all later reads. The table
 * is created on the first Parse, and later calls add to it rather than replace it. Get(id) and
 * Get() read that shared table and return null before any Parse call.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using jsonDataLo;

namespace Defense
{
    public class DefenseLevelConfigLO
    {
        public int id{get; private set;}
        public int Maintain{get; private set;}
        public int Repair{get; private set;}
        public int ExploreLevel{get; private set;}
        public List<jsonDataLo.RewardLo> BuildUpgradeCost{get; private set;}
        public List<jsonDataLo.RewardLo> WallUpgradeCost{get; private set;}
        public List<jsonDataLo.RewardLo> ArrowTowerUpgradeCost{get; private set;}
        public List<jsonDataLo.RewardLo> GunTowerUpgradeCost{get; private set;}
        public List<jsonDataLo.RewardLo> CannonTowerUpgradeCost{get; private set;}
        public string Desc{get; private set;}

        /// <summary>
        /// Consumes one row: four Int32 values, then five count-prefixed cost lists, then a
        /// length-prefixed string. If the stream ends early, the reader throws EndOfStreamException
        /// partway through the row.
        /// </summary>
        public static DefenseLevelConfigLO ParseData(BinaryReader br)
        {
            DefenseLevelConfigLO cur = new DefenseLevelConfigLO();
            cur.id = br.ReadInt32();
            cur.Maintain = br.ReadInt32();
            cur.Repair = br.ReadInt32();
            cur.ExploreLevel = br.ReadInt32();
            List<jsonDataLo.RewardLo> ListBuildUpgradeCost = null;
            int CountBuildUpgradeCost = br.ReadInt32();
            // A count of zero or less leaves the list null and reads no elements, so callers must
            // null-check every cost list. With a count of 2, RewardLo.ParseData runs twice, and
            // the next Int32 read is the wall cost count.
            if(CountBuildUpgradeCost > 0){
                ListBuildUpgradeCost = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountBuildUpgradeCost; i++)
                {
                    ListBuildUpgradeCost.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.BuildUpgradeCost = ListBuildUpgradeCost;
            List<jsonDataLo.RewardLo> ListWallUpgradeCost = null;
            int CountWallUpgradeCost = br.ReadInt32();
            if(CountWallUpgradeCost > 0){
                ListWallUpgradeCost = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountWallUpgradeCost; i++)
                {
                    ListWallUpgradeCost.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.WallUpgradeCost = ListWallUpgradeCost;
            List<jsonDataLo.RewardLo> ListArrowTowerUpgradeCost = null;
            int CountArrowTowerUpgradeCost = br.ReadInt32();
            if(CountArrowTowerUpgradeCost > 0){
                ListArrowTowerUpgradeCost = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountArrowTowerUpgradeCost; i++)
                {
                    ListArrowTowerUpgradeCost.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.ArrowTowerUpgradeCost = ListArrowTowerUpgradeCost;
            List<jsonDataLo.RewardLo> ListGunTowerUpgradeCost = null;
            int CountGunTowerUpgradeCost = br.ReadInt32();
            if(CountGunTowerUpgradeCost > 0){
                ListGunTowerUpgradeCost = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountGunTowerUpgradeCost; i++)
                {
                    ListGunTowerUpgradeCost.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.GunTowerUpgradeCost = ListGunTowerUpgradeCost;
            List<jsonDataLo.RewardLo> ListCannonTowerUpgradeCost = null;
            int CountCannonTowerUpgradeCost = br.ReadInt32();
            if(CountCannonTowerUpgradeCost > 0){
                ListCannonTowerUpgradeCost = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountCannonTowerUpgradeCost; i++)
                {
                    ListCannonTowerUpgradeCost.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.CannonTowerUpgradeCost = ListCannonTowerUpgradeCost;
            cur.Desc = br.ReadString();
            // Empty descriptions are stored as null, not as an empty string.
            if(string.IsNullOrEmpty(cur.Desc)){
                cur.Desc = null;
            }
            return cur;
        }

        /// <summary>
        /// Shared table of every parsed row; it is null until Parse first runs.
        /// </summary>
        public static Dictionary<int, DefenseLevelConfigLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            // The table is created only once, so a second Parse appends to it and does not clear
            // earlier rows.
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, DefenseLevelConfigLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                DefenseLevelConfigLO curOuter = ParseData(br);
                // Add throws ArgumentException on a repeated id, whether the repeat is inside one
                // stream or across Parse calls. Rows added before the throw stay in the table, and
                // the reader is left mid-stream.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        /// <summary>
        /// Returns null both when Parse has not run and when the id is absent, since TryGetValue
        /// sets cur to null on a miss.
        /// </summary>
        public static DefenseLevelConfigLO Get(int id)
        {
            DefenseLevelConfigLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        /// <summary>
        /// Hands out the live table itself, so changes made through it are seen by every later
        /// Get(id).
        /// </summary>
        public static Dictionary<int, DefenseLevelConfigLO> Get()
        {
            return Dictionary;
        }

        /// <summary>
        /// Constant key string for this table, formed from the namespace, an underscore and the
        /// class name.
        /// </summary>
        public static readonly string urlKey = "Defense_DefenseLevelConfigLO";
    }
}
