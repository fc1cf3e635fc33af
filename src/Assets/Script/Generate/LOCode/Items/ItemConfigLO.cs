/*
 * Reads item rows from a binary stream into a static table keyed by id. Each row mixes Int32 and
 * Single values, enum-name strings, an attribute map and a reward list. All of these are read in
 * one fixed sequence that must match the stream exactly. Name and Desc are kept raw and resolved
 * through LaMgr.GetLa on every read. Parse appends to the table, which Get(id) and Get() then
 * serve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using jsonDataLo;

namespace Items
{
    public class ItemConfigLO
    {
        public int id{get; private set;}

        private string m_Name;
        /// <summary>
        /// Returns LaMgr.GetLa of the stored text each time it is read.
        /// </summary>
        public string Name{
            get{
                return LaMgr.GetLa(m_Name);
            }
            private set{
                m_Name = value;
            }
        }

        public ItemType Type{get; private set;}
        public ItemMinorType MinorType{get; private set;}
        public int Level{get; private set;}
        public int UseLevel{get; private set;}
        public int Quality{get; private set;}
        public int Skin{get; private set;}
        public float Durability{get; private set;}
        public float DurabilityExpend{get; private set;}
        public Dictionary<ActorProType, int> Pro{get; private set;}
        public int Price{get; private set;}
        public float Time{get; private set;}
        public List<jsonDataLo.RewardLo> UseRewards{get; private set;}

        private string m_Desc;
        public string Desc{
            get{
                return LaMgr.GetLa(m_Desc);
            }
            private set{
                m_Desc = value;
            }
        }

        public static ItemConfigLO ParseData(BinaryReader br)
        {
            ItemConfigLO cur = new ItemConfigLO();
            cur.id = br.ReadInt32();
            cur.Name = br.ReadString();
            // Type and MinorType are stored as enum names; an unknown name throws
            // ArgumentException from Enum.Parse.
            var Type = (ItemType)Enum.Parse(typeof(ItemType),  br.ReadString());
            cur.Type = Type;
            var MinorType = (ItemMinorType)Enum.Parse(typeof(ItemMinorType),  br.ReadString());
            cur.MinorType = MinorType;
            cur.Level = br.ReadInt32();
            cur.UseLevel = br.ReadInt32();
            cur.Quality = br.ReadInt32();
            cur.Skin = br.ReadInt32();
            // Durability and DurabilityExpend are 4-byte floats read by ReadSingle. Reading them
            // as Int32 would consume the same bytes but yield wrong values.
            cur.Durability = br.ReadSingle();
            cur.DurabilityExpend = br.ReadSingle();
            // This local shadows the static Dictionary property within ParseData. It is always
            // created, so Pro is empty rather than null when the count is zero.
            var Dictionary = new Dictionary<ActorProType, int>();
            {
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    // Each entry is an enum name followed by an Int32 value, and a repeated
                    // attribute name throws ArgumentException from Add. With a count of 2, the
                    // reader takes name, int, name, int before reading Price.
                    var key = (ActorProType)Enum.Parse(typeof(ActorProType),  br.ReadString());
                    Dictionary.Add(key,  br.ReadInt32());
                }
            }
            cur.Pro = Dictionary;
            cur.Price = br.ReadInt32();
            cur.Time = br.ReadSingle();
            List<jsonDataLo.RewardLo> ListUseRewards = null;
            int CountUseRewards = br.ReadInt32();
            // When there are no rewards, UseRewards is left null, unlike Pro.
            if(CountUseRewards > 0){
                ListUseRewards = new List<jsonDataLo.RewardLo>();
                for (int i = 0; i < CountUseRewards; i++)
                {
                    ListUseRewards.Add(jsonDataLo.RewardLo.ParseData(br));
                }
            }
            cur.UseRewards = ListUseRewards;
            // Desc is not turned to null when empty, so the getter passes the raw string, possibly
            // empty, to LaMgr.GetLa.
            cur.Desc = br.ReadString();
            return cur;
        }

        public static Dictionary<int, ItemConfigLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, ItemConfigLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                ItemConfigLO curOuter = ParseData(br);
                // Duplicate item ids throw ArgumentException, leaving earlier rows in the table.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        public static ItemConfigLO Get(int id)
        {
            ItemConfigLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        public static Dictionary<int, ItemConfigLO> Get()
        {
            return Dictionary;
        }

        public static readonly string urlKey = "Items_ItemConfigLO";
    }
}
