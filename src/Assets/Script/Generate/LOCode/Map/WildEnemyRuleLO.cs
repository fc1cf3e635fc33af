/*
 * Reads wild enemy rule rows from a binary stream into a static table keyed by id. Each row holds
 * six Int32 scalars, then two count-prefixed Int32 template lists, then two count-prefixed reward
 * lists. Every list is null when its count is zero or less, so callers must null-check each one.
 * Parse appends rows to the shared table read by Get(id) and Get().
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using jsonDataLo;

namespace Map
{
    public class WildEnemyRuleLO
    {
        public int id{get; private set;}
        public int WaveAmount{get; private set;}
        public int EnemyLevel{get; private set;}
        public int BossLevel{get; private set;}
        public int EnemyAmount{get; private set;}
        public int BossAmount{get; private set;}
        public List<int> EnemyTemplates{get; private set;}
        public List<int> BossTemplates{get; private set;}
        public List<jsonDataLo.RewardLo> EnemyReward{get; private set;}
        public List<jsonDataLo.RewardLo> BossReward{get; private set;}

        public static WildEnemyRuleLO ParseData(BinaryReader br)
        {
            WildEnemyRuleLO cur = new WildEnemyRuleLO();
            // All six scalars are Int32 and are read in declared order.
            cur.id = br.ReadInt32();
            cur.WaveAmount = br.ReadInt32();
            cur.EnemyLevel = br.ReadInt32();
            cur.BossLevel = br.ReadInt32();
            cur.EnemyAmount = br.ReadInt32();
            cur.BossAmount = br.ReadInt32();

            // A template count of 0 skips straight to the next count, while a count of 4 reads
            // four Int32 ids.
            List<int> ListEnemyTemplates = null;
            int CountEnemyTemplates = br.ReadInt32();
            if(CountEnemyTemplates > 0){
                ListEnemyTemplates = new List<int>();
                for (int i = 0; i < CountEnemyTemplates; i++)
                {
                    ListEnemyTemplates.Add(br.ReadInt32());
                }
            }
            cur.EnemyTemplates = ListEnemyTemplates;

            List<int> ListBossTemplates = null;
            int CountBossTemplates = br.ReadInt32();
            if(CountBossTemplates > 0){
                ListBossTemplates = new List<int>();
                for (int i = 0; i < CountBossTemplates; i++)
                {
                    ListBossTemplates.Add(br.ReadInt32());
                }
            }
            cur.BossTemplates = ListBossTemplates;
            List<jsonDataLo.RewardLo> ListEnemyReward = null;
            // Reward lists are filled by RewardLo.ParseData, which consumes each reward's own
            // bytes. The boss reward count is read only after every enemy reward.
            int CountEnemyReward = br.ReadInt32();
            if(CountEnemyReward > 0){
                ListEnemyReward = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountEnemyReward; i++)
                {
                    ListEnemyReward.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.EnemyReward = ListEnemyReward;
            List<jsonDataLo.RewardLo> ListBossReward = null;
            int CountBossReward = br.ReadInt32();
            if(CountBossReward > 0){
                ListBossReward = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountBossReward; i++)
                {
                    ListBossReward.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.BossReward = ListBossReward;
            return cur;
        }

        public static Dictionary<int, WildEnemyRuleLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, WildEnemyRuleLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                WildEnemyRuleLO curOuter = ParseData(br);
                // A repeated id throws ArgumentException; earlier rows stay in the table.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        /// <summary>
        /// Returns null if Parse has not run or the id is missing.
        /// </summary>
        public static WildEnemyRuleLO Get(int id)
        {
            WildEnemyRuleLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        /// <summary>
        /// Returns the shared table, which is null before the first Parse.
        /// </summary>
        public static Dictionary<int, WildEnemyRuleLO> Get()
        {
            return Dictionary;
        }

        /// <summary>
        /// Constant key string formed from the namespace, an underscore and the class name.
        /// </summary>
        public static readonly string urlKey = "Map_WildEnemyRuleLO";
    }
}
