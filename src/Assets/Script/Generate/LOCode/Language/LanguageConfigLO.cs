/*
 * Reads text rows keyed by a string id from a binary stream, with one column per language, and
 * keeps them in a static table. Each of the four strings is read in order and turned to null when
 * empty, so a missing column value shows up as null.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace Language
{
    public class LanguageConfigLO
    {
        public string id{get; private set;}
        public string Chinese{get; private set;}
        public string ChineseTraditional{get; private set;}
        public string English{get; private set;}

        public static LanguageConfigLO ParseData(BinaryReader br)
        {
            LanguageConfigLO cur = new LanguageConfigLO();
            cur.id = br.ReadString();
            // An empty id becomes null, and Dictionary.Add then throws ArgumentNullException for
            // that row.
            if(string.IsNullOrEmpty(cur.id)){
                cur.id = null;
            }
            cur.Chinese = br.ReadString();
            if(string.IsNullOrEmpty(cur.Chinese)){
                cur.Chinese = null;
            }
            cur.ChineseTraditional = br.ReadString();
            if(string.IsNullOrEmpty(cur.ChineseTraditional)){
                cur.ChineseTraditional = null;
            }
            cur.English = br.ReadString();
            if(string.IsNullOrEmpty(cur.English)){
                cur.English = null;
            }
            return cur;
        }

        public static Dictionary<string, LanguageConfigLO> Dictionary{get; private set;}
        public static void Parse(BinaryReader br)
        {
            if( Dictionary is null ){
                Dictionary = new Dictionary<string, LanguageConfigLO>();
            }
            int countOuter = br.ReadInt32();
            for (int i = 0; i < countOuter; i++)
            {
                LanguageConfigLO curOuter = ParseData(br);
                // Duplicate ids throw ArgumentException; rows added before that stay in the table.
                Dictionary.Add( curOuter.id, curOuter);
            }
        }

        /// <summary>
        /// Before Parse, the null check returns null without touching the id. After Parse, a null
        /// id makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static LanguageConfigLO Get(string id)
        {
            LanguageConfigLO cur = null;
            if(Dictionary != null && Dictionary.TryGetValue(id, out cur) ){
                return cur;
            }
            return cur;
        }

        public static Dictionary<string, LanguageConfigLO> Get()
        {
            return Dictionary;
        }

        public static readonly string urlKey = "Language_LanguageConfigLO";
    }
}
