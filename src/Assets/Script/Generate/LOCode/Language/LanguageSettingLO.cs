/*
 * Reads language setting rows from a binary stream into a static table keyed by id. Each row is an
 * Int32 id, a Name string resolved through LaMgr.GetLa on read, and a LanguageType stored as its
 * enum name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Language
{
    public class LanguageSettingLO
    {
        public int id{get; private set;}

        private string m_Name;
        public string Name{
            get{
                return LaMgr.GetLa(m_Name);
            }
            private set{
                m_Name = value;
            }
        }

        public LanguageType LanguageType{get; private set;}

        public static LanguageSettingLO ParseData(BinaryReader br)
        {
            // Object initializer assignments run top to bottom, so id is read before Name,
            // matching the stream layout. Swapping them would misread both.
            LanguageSettingLO cur = new LanguageSettingLO
            {
                id = br.ReadInt32(),
                Name = br.ReadString()
            };
            // An unknown LanguageType name throws ArgumentException from Enum.Parse.
            var LanguageType = (LanguageType)Enum.Parse(typeof(LanguageType),  br.ReadString());
            cur.LanguageType = LanguageType;
            return cur;
        }

        public static Dictionary<int, LanguageSettingLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<int, LanguageSettingLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                LanguageSettingLO curOuter = ParseData(br);
                // Repeated ids throw ArgumentException. Because Parse never clears the table,
                // loading the same data twice fails on its first row.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        public static LanguageSettingLO Get(int id)
        {
            LanguageSettingLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        public static Dictionary<int, LanguageSettingLO> Get()
        {
            return Dictionary;
        }

        public static readonly string urlKey = "Language_LanguageSettingLO";
    }
}
