/*
 * Reads cave rule rows from a binary stream into a static table keyed by id. Each row interleaves
 * Int32 and Single scalars with three count-prefixed Int32 template lists, two count-prefixed
 * reward lists and a trailing map string. A single wrong read type therefore shifts every later
 * field. Lists with no entries and an empty map string are stored as null. Parse fills the shared
 * table that Get(id) and Get() read.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using jsonDataLo;

namespace Map
{
    public class CaveRuleLO
    {
        public int id{get; private set;}
        public int CaveSpawnLimit{get; private set;}
        public float CaveSpawnCD{get; private set;}
        public float EnemySpawnCD{get; private set;}
        public int EnemySpawnAmount{get; private set;}
        public List<jsonDataLo.RewardLo> SpawnEnemyRewards{get; private set;}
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
        public string Map{get; private set;}

        public static CaveRuleLO ParseData(BinaryReader br)
        {
            CaveRuleLO cur = new CaveRuleLO();
            cur.id = br.ReadInt32();
            cur.CaveSpawnLimit = br.ReadInt32();
            // CaveSpawnCD and EnemySpawnCD are 4-byte floats; reading them as Int32 would keep the
            // byte count but give wrong values.
            cur.CaveSpawnCD = br.ReadSingle();
            cur.EnemySpawnCD = br.ReadSingle();
            cur.EnemySpawnAmount = br.ReadInt32();
            List<jsonDataLo.RewardLo> ListSpawnEnemyRewards = null;
            int CountSpawnEnemyRewards = br.ReadInt32();
            // When there are no rewards, SpawnEnemyRewards is left null. With a count of 1, one
            // RewardLo.ParseData call consumes that reward's bytes before EnemyLevel is read.
            if(CountSpawnEnemyRewards > 0){
                ListSpawnEnemyRewards = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountSpawnEnemyRewards; i++)
                {
                    ListSpawnEnemyRewards.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.SpawnEnemyRewards = ListSpawnEnemyRewards;
            cur.EnemyLevel = br.ReadInt32();
            cur.BossLevel = br.ReadInt32();
            // Distance is the only float in this block of scalars.
            cur.Distance = br.ReadSingle();
            cur.EventAmount = br.ReadInt32();
            cur.EnemyAmount = br.ReadInt32();
            cur.BossAmount = br.ReadInt32();

            // Each template list is a count followed by that many Int32 ids. A count of zero or
            // less leaves the list null, and the next count is read at once. For counts 2, 0 and
            // 1, the reader takes two ids, none, then one id.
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
            // PassReward is null when empty, so callers must check it before iterating.
            if(CountPassReward > 0){
                ListPassReward = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountPassReward; i++)
                {
                    ListPassReward.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.PassReward = ListPassReward;
            cur.Map = br.ReadString();
            // An empty map string is stored as null.
            if(string.IsNullOrEmpty(cur.Map)){
                cur.Map = null;
            }
            return cur;
        }

        public static Dictionary<int, CaveRuleLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, CaveRuleLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                CaveRuleLO curOuter = ParseData(br);
                // Repeated ids throw ArgumentException. Rows already added remain, and the reader
                // is left partway through the stream.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        /// <summary>
        /// Returns null before Parse or for an unknown id.
        /// </summary>
        public static CaveRuleLO Get(int id)
        {
            CaveRuleLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        /// <summary>
        /// Returns the shared table itself, which is null before the first Parse.
        /// </summary>
        public static Dictionary<int, CaveRuleLO> Get()
        {
            return Dictionary;
        }

        public static readonly string urlKey = "Map_CaveRuleLO";
    }
}
