/*
 * Reads cave group rows from a binary stream into a static table keyed by id. Each row holds two
 * Int32 values, a count-prefixed Int32 list and a final Int32.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace Map
{
    public class CaveGroupConfigLO
    {
        public int id{get; private set;}
        public int Position{get; private set;}
        public List<int> EnemyWaves{get; private set;}
        public int Reward{get; private set;}

        public static CaveGroupConfigLO ParseData(BinaryReader br)
        {
            CaveGroupConfigLO cur = new CaveGroupConfigLO();
            cur.id = br.ReadInt32();
            cur.Position = br.ReadInt32();

            // Unlike the other list fields in these readers, this list is always created, so
            // EnemyWaves is empty, never null, when the count is zero or negative. A count of 3
            // reads three Int32 values before Reward.
            List<int> ListEnemyWaves = new List<int>();
            int CountEnemyWaves = br.ReadInt32();
            for (int i = 0; i < CountEnemyWaves; i++)
            {
                ListEnemyWaves.Add(br.ReadInt32());
            }
            cur.EnemyWaves = ListEnemyWaves;
            cur.Reward = br.ReadInt32();
            return cur;
        }

        public static Dictionary<int, CaveGroupConfigLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, CaveGroupConfigLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                CaveGroupConfigLO curOuter = ParseData(br);
                // Duplicate ids throw ArgumentException, and earlier rows stay in the table.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        /// <summary>
        /// Returns null if Parse has not run or the id is absent.
        /// </summary>
        public static CaveGroupConfigLO Get(int id)
        {
            CaveGroupConfigLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        public static Dictionary<int, CaveGroupConfigLO> Get()
        {
            return Dictionary;
        }

        public static readonly string urlKey = "Map_CaveGroupConfigLO";
    }
}
