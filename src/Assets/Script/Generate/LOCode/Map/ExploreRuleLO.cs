/*
 * Reads explore rule rows from a binary stream into a static table keyed by id. From EnemyLevel
 * through PassReward the layout matches the cave rule reader. It differs by starting with Level,
 * DailySupplyGold and TeamLimit, and by adding two Int32 values before the map string. Empty lists
 * and an empty map become null. Parse appends rows to the shared table that Get(id) and Get()
 * expose.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using jsonDataLo;

namespace Map
{
    public class ExploreRuleLO
    {
        public int id{get; private set;}
        public int Level{get; private set;}
        public int DailySupplyGold{get; private set;}
        public int TeamLimit{get; private set;}
        public int EnemyLevel{get; private set;}
        public int BossLevel{get; private set;}
        public float Distance{get; private set;}
        public int EventAmount{get; private set;}
        public int EnemyAmount{get; private set;}
        public int BossAmount{get; private set;}
        public List<int> BoxTemplates{get; private set;}
        public List<int> EnemyTemplates{get; private set;}
        public List<int> BossTemplates{get; private set;}
        public int BoxAmount{get; private set;}
        public int BoxReward{get; private set;}
        public List<jsonDataLo.RewardLo> PassReward{get; private set;}
        public int DismantleResearchReward{get; private set;}
        public int DismantleCostGold{get; private set;}
        public string Map{get; private set;}

        public static ExploreRuleLO ParseData(BinaryReader br)
        {
            ExploreRuleLO cur = new ExploreRuleLO();
            // Ten scalars precede the first list, and Distance is the only float among them.
            cur.id = br.ReadInt32();
            cur.Level = br.ReadInt32();
            cur.DailySupplyGold = br.ReadInt32();
            cur.TeamLimit = br.ReadInt32();
            cur.EnemyLevel = br.ReadInt32();
            cur.BossLevel = br.ReadInt32();
            cur.Distance = br.ReadSingle();
            cur.EventAmount = br.ReadInt32();
            cur.EnemyAmount = br.ReadInt32();
            cur.BossAmount = br.ReadInt32();

            // Each template list is null when its count is zero or less; otherwise it holds that
            // many Int32 ids in stream order.
            List<int> ListBoxTemplates = null;
            int CountBoxTemplates = br.ReadInt32();
            if(CountBoxTemplates > 0){
                ListBoxTemplates = new List<int>();
                for (int i = 0; i < CountBoxTemplates; i++)
                {
                    ListBoxTemplates.Add(br.ReadInt32());
                }
            }
            cur.BoxTemplates = ListBoxTemplates;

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
            cur.BoxAmount = br.ReadInt32();
            cur.BoxReward = br.ReadInt32();
            List<jsonDataLo.RewardLo> ListPassReward = null;
            int CountPassReward = br.ReadInt32();
            // With a count of 3, RewardLo.ParseData runs three times, and only then are
            // DismantleResearchReward and DismantleCostGold read.
            if(CountPassReward > 0){
                ListPassReward = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountPassReward; i++)
                {
                    ListPassReward.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.PassReward = ListPassReward;
            cur.DismantleResearchReward = br.ReadInt32();
            cur.DismantleCostGold = br.ReadInt32();
            cur.Map = br.ReadString();
            // An empty map string is stored as null.
            if(string.IsNullOrEmpty(cur.Map)){
                cur.Map = null;
            }
            return cur;
        }

        public static Dictionary<int, ExploreRuleLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, ExploreRuleLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                ExploreRuleLO curOuter = ParseData(br);
                // Duplicate ids throw ArgumentException from Add, and earlier rows stay in the
                // table.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        /// <summary>
        /// Returns null before Parse or for a missing id.
        /// </summary>
        public static ExploreRuleLO Get(int id)
        {
            ExploreRuleLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        /// <summary>
        /// Returns the live shared table, not a copy.
        /// </summary>
        public static Dictionary<int, ExploreRuleLO> Get()
        {
            return Dictionary;
        }

        public static readonly string urlKey = "Map_ExploreRuleLO";
    }
}
