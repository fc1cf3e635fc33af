/*
 * Reads defense tech rows from a binary stream into a static table keyed by id. It uses the same
 * count-then-rows layout, and the same append-on-Parse table, as the other config readers. Name is
 * kept raw and passed through LaMgr.GetLa on each read, and Type is rebuilt from its stored enum
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Defense
{
    public class DefenseTechConfigLO
    {
        public int id{get; private set;}

        private string m_Name;
        /// <summary>
        /// The getter calls LaMgr.GetLa every time, so the raw string from the stream is never
        /// returned directly.
        /// </summary>
        public string Name{
            get{
                return LaMgr.GetLa(m_Name);
            }
            private set{
                m_Name = value;
            }
        }

        public DefenseBuildType Type{get; private set;}
        public int UnlockBuild{get; private set;}
        public string PrefabName{get; private set;}
        public string Desc{get; private set;}

        public static DefenseTechConfigLO ParseData(BinaryReader br)
        {
            DefenseTechConfigLO cur = new DefenseTechConfigLO();
            cur.id = br.ReadInt32();
            cur.Name = br.ReadString();
            // Enum.Parse matches the stored text against DefenseBuildType names case-sensitively.
            // An unknown name throws ArgumentException and stops the whole Parse.
            var Type = (DefenseBuildType)Enum.Parse(typeof(DefenseBuildType),  br.ReadString());
            cur.Type = Type;
            cur.UnlockBuild = br.ReadInt32();
            cur.PrefabName = br.ReadString();
            // PrefabName and Desc become null when empty, while Name is kept even when empty.
            if(string.IsNullOrEmpty(cur.PrefabName)){
                cur.PrefabName = null;
            }
            cur.Desc = br.ReadString();
            if(string.IsNullOrEmpty(cur.Desc)){
                cur.Desc = null;
            }
            return cur;
        }

        public static Dictionary<int, DefenseTechConfigLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, DefenseTechConfigLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                DefenseTechConfigLO curOuter = ParseData(br);
                // A repeated id throws ArgumentException from Add; earlier rows stay in the table.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        public static DefenseTechConfigLO Get(int id)
        {
            DefenseTechConfigLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        public static Dictionary<int, DefenseTechConfigLO> Get()
        {
            return Dictionary;
        }

        public static readonly string urlKey = "Defense_DefenseTechConfigLO";
    }
}
