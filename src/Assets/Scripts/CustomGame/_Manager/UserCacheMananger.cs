/*
 * Keeps the player's settings and save slots in PlayerPrefs, and holds a two-layer cache of model
 * data for the running game. Init loads the setting object or builds a default, then fills empty
 * slot entries. LoadGame or LoadGameFromBytes replaces the string cache with a slot's stored
 * dictionary. Models write through SaveCache, which updates an object map and a serialized string
 * map; GetCacheStore reads objects first and falls back to the strings. SaveFile writes the string
 * map under the slot's key and records the slot in the setting, which SaveSetting persists.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;

public class UserCacheMananger : Singleton<UserCacheMananger>
{
    /// <summary>
    /// Upper bound on slot indices that SaveFile accepts; slot 0 is kept for automatic saves.
    /// </summary>
    private const int Max = 3;
    private SettingVo m_SettingVo;
    /// <summary>
    /// Serialized form of each cached entry; this whole map is what a slot stores and what LoadGame
    /// restores.
    /// </summary>
    private Dictionary<string, string> m_CacheStrStore = new Dictionary<string, string>(); // string str save
    /// <summary>
    /// Live objects from SaveCache; never written to PlayerPrefs, and GetCacheStore prefers them
    /// over the strings.
    /// </summary>
    private Dictionary<string, object> m_CacheStore = new Dictionary<string, object>(); // memory save 

    public const string PrefixStr = "DDHGame_";
    public const string SettingKey = "DDHGame_Setting_v2.0";

    public void Init()
    {
        // Settings load only once; later calls only fill empty slots. Most members dereference
        // m_SettingVo without a check, so Init must run first.
        if (m_SettingVo == null)
        {
            if (PlayerPrefs.HasKey(SettingKey))
            {
                var dataStr = PlayerPrefs.GetString(SettingKey);
                try
                {
                    // If parsing fails, defaults are used, but the stored string stays in
                    // PlayerPrefs until SaveSetting overwrites it.
                    m_SettingVo = (SettingVo)Singleton<StreamManager>.Instance.GetVoFromByteStr(dataStr);
                }
                catch (Exception)
                {
                    Singleton<PopMgr>.Instance.Show("Load User Setting Error, Reset SettingInfo");
                    m_SettingVo = GetNewSettingVo();
                }
            }
            else
            {
                m_SettingVo = GetNewSettingVo();
            }
        }

        // Init Files
        for (var i=0; i<m_SettingVo.Files.Length; i++)
        {
            // Empty slots are filled from PlayerPrefs keys "0", "1", and so on; this JSON parse is
            // not inside a try, so bad data propagates out of Init.
            if (m_SettingVo.Files[i] == null)
            {
                if (PlayerPrefs.HasKey(i.ToString()))
                {
                    var vo = JsonConvert.DeserializeObject<FileVo>(PlayerPrefs.GetString(i.ToString()));
                    m_SettingVo.Files[i] = vo;
                }
            }
        }
    }

    private SettingVo GetNewSettingVo()
    {
        var settingVo = new SettingVo();
        // Traditional and generic Chinese map to ChineseTraditional; Simplified and every other
        // language map to Chinese.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
                settingVo.LanguageType = LanguageType.Chinese;
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseTraditional:
                settingVo.LanguageType = LanguageType.ChineseTraditional;
                break;
            default:
                settingVo.LanguageType = LanguageType.Chinese;
                break;
        }
        settingVo.Resolution = new Vector2Int(1600, 900);
        return settingVo;
    }

    private void InitFiles(FileVo fileVo)
    {
        if (fileVo != null)
        {
            if (PlayerPrefs.HasKey(fileVo.AssignFile))
            {
                var dataStr = PlayerPrefs.GetString(fileVo.AssignFile);
                // Replaces the whole string cache when the key exists and leaves it untouched
                // otherwise; m_CacheStore is not cleared, so older objects still win in
                // GetCacheStore until ClearCache.
                m_CacheStrStore = JsonConvert.DeserializeObject<Dictionary<string, string>>(dataStr);
            }
        }
    }

    public bool HasAnyFile()
    {
        for (var i = 0; i < m_SettingVo.Files.Length; i++)
        {
            if (m_SettingVo.Files[i] != null)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasAnyRecord()
    {
        // Unlike the slot methods, this check tolerates a missing setting or record store.
        if (m_SettingVo != null && m_SettingVo.RecordStore != null)
        {
            if (m_SettingVo.RecordStore.Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    public FileVo GetFileVo(int index)
    {
        if (index >= 0 && index < m_SettingVo.Files.Length)
        {
            return m_SettingVo.Files[index];
        }
        return null;
    }

    public void LoadGame(int index)
    {
        // Out-of-range indices and empty slots leave the current cache as it is.
        if (index < 0 || index >= m_SettingVo.Files.Length)
        {
            return;
        }
        var fileVo = m_SettingVo.Files[index];
        if (fileVo != null)
        {
            InitFiles(fileVo);
        }
    }

    public void LoadGameFromBytes(string dataStr)
    {
        m_CacheStrStore = JsonConvert.DeserializeObject<Dictionary<string, string>>(dataStr);
    }

    public string GetFileBytes()
    {
        return JsonConvert.SerializeObject(m_CacheStrStore);
    }

    public void SaveFile(int index, bool isAuto = false)
    {
        if (Singleton<StageManager>.Instance.CurStageType != StageType.Game)
        {
            return;
        }

        if (index < 0)
        {
            return;
        }

        // SaveFile(0) only logs a warning; SaveFile(0, true) writes key "DDHGame_0"; SaveFile(3)
        // does nothing because 3 is not below Max.
        if (index == 0 && !isAuto)
        {
            Singleton<LogMgr>.Instance.LogWarning("自动存档不可覆盖。");
            return;
        }

        if (index >= 0 && index < Max)
        {
            var fileVo = new FileVo();
            fileVo.Index = index;
            fileVo.Name = Model<UserModel, UserModelEventType>.Instance.UserName;
            fileVo.GameDate = Model<UserModel, UserModelEventType>.Instance.GetDate();
            fileVo.SaveDate = GetNowDate();
            fileVo.Gold = Model<WalletModel, WalletModelEvent>.Instance.Gold;
            fileVo.Research = Model<WalletModel, WalletModelEvent>.Instance.Research;
            fileVo.Resident = Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount;
            fileVo.ResidentMax = Model<RiskerModel, RiskerModelEvent>.Instance.ResidentMax;
            fileVo.AssignFile = PrefixStr + fileVo.Index;
            fileVo.ModeType = Model<UserModel, UserModelEventType>.Instance.GameModeLo.ModeType;
            fileVo.Version = Application.version;

            // Only the string cache is written, so data saved to m_CacheStore alone is lost.
            var dataStr = JsonConvert.SerializeObject(m_CacheStrStore);
            PlayerPrefs.SetString(fileVo.AssignFile, dataStr);

            m_SettingVo.Files[index] = fileVo;
            // SaveSetting's PlayerPrefs.Save also flushes the slot string set just above.
            SaveSetting();

            Model<UserModel, UserModelEventType>.Instance.DispatchEvent(UserModelEventType.UserFileUpdate, null);
        }
    }

    public SettingVo GetSetting()
    {
        return m_SettingVo;
    }

    public void SaveSetting(bool isReset = false)
    {
        if (isReset)
        {
            // A reset replaces the setting with defaults, dropping slot metadata and records from
            // it.
            m_SettingVo = GetNewSettingVo();
        }
        var dataStr = Singleton<StreamManager>.Instance.GetByteStr(m_SettingVo);
        PlayerPrefs.SetString(SettingKey, dataStr);
        PlayerPrefs.Save();
    }

    public UserRecordVo GetUserRecordVo(GameModeType type)
    {
        if (m_SettingVo.RecordStore.ContainsKey(type))
        {
            return m_SettingVo.RecordStore[type];
        }
        return null;
    }

    public void SaveUserRecord(UserRecordVo vo)
    {
        // Keeps the higher PassTime per mode: stored 120 and new 150 replaces it, while new 100 or
        // an equal value is ignored. Nothing is persisted until SaveSetting.
        if (m_SettingVo.RecordStore.ContainsKey(vo.ModeType))
        {
            if (m_SettingVo.RecordStore[vo.ModeType].PassTime < vo.PassTime)
            {
                m_SettingVo.RecordStore[vo.ModeType] = vo;
            }
        }
        else
        {
            m_SettingVo.RecordStore.Add(vo.ModeType, vo);
        }
    }

    private string GetNowDate()
    {
        var now = DateTime.Now;
        // Fields are not zero-padded, so minute 5 prints as "5", and two spaces separate date and
        // time.
        return now.Year + "/" + now.Month + "/" + now.Day + "  " + now.Hour + ":" + now.Minute;
    }

    public T GetCacheStore<T>(string modelName, string subName = null)
    {
        // For example, "Wallet" with "A" gives key "Wallet_A"; a null or empty subName gives
        // "Wallet".
        var fileName = (string.IsNullOrEmpty(subName)) ? modelName : modelName + "_" + subName;
        if (m_CacheStore.ContainsKey(fileName))
        {
            // This cast is outside the try, so a type mismatch throws to the caller.
            return (T)m_CacheStore[fileName];
        }
        else
        {
            try
            {
                if (m_CacheStrStore.ContainsKey(fileName))
                {
                    var dataStr = m_CacheStrStore[fileName];
                    // The result is not added to m_CacheStore, so each call deserializes again; a
                    // failure is logged and default(T) is returned.
                    return (T)Singleton<StreamManager>.Instance.GetVoFromByteStr(dataStr);
                }
            }
            catch (Exception ex)
            {
                Singleton<LogMgr>.Instance.LogError("【" + modelName + "】读取数据出错，存档已复制到剪贴板");
                Singleton<LogMgr>.Instance.LogError(ex);
            }
        }
        return default(T);
    }

    public void SaveCache(string modelName, string subName, object data)
    {
        // Null data is ignored, so an existing entry for the key is kept.
        if (data == null)
        {
            return;
        }

        var fileName = (string.IsNullOrEmpty(subName)) ? modelName : modelName + "_" + subName;

        // Memory Cache
        if (!m_CacheStore.ContainsKey(fileName))
        {
            m_CacheStore.Add(fileName, data);
        }
        else
        {
            m_CacheStore[fileName] = data;
        }

        // Str Cache
        var dataStr = Singleton<StreamManager>.Instance.GetByteStr(data);
        // The string is taken at save time, so later changes to the object are missing from the
        // string cache until SaveCache runs again.
        if (!m_CacheStrStore.ContainsKey(fileName))
        {
            m_CacheStrStore.Add(fileName, dataStr);
        }
        else
        {
            m_CacheStrStore[fileName] = dataStr;
        }
    }

    public void ClearCache()
    {
        // Only memory is cleared; slots and settings in PlayerPrefs stay.
        m_CacheStore.Clear();
        m_CacheStrStore.Clear();
    }
}
