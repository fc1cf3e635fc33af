/*
 * Holds the player's settings and cross-game data: language, privacy consent, audio switches, best
 * day reached per game mode, per-mode records, purchase counts by key, save-slot summaries,
 * resolution and full-screen flag. UserModel reads and updates several of these.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingVo
{
    [Obsolete]
    public int AccountCount;

    /// <summary>
    /// 语言类型
    /// </summary>
    public LanguageType LanguageType;

    /// <summary>
    /// 用户是否已经同意过了隐私协议
    /// </summary>
    public bool IsAgreePrivacyAgreement;

    public bool MusicEnabled = true;
    public bool SoundEnabled = true;

    public Dictionary<GameModeType, int> GameDayRecords = new Dictionary<GameModeType, int>();

    public Dictionary<GameModeType, UserRecordVo> RecordStore = new Dictionary<GameModeType, UserRecordVo>();

    public Dictionary<string, int> PayInfos = new Dictionary<string, int>();

    /// <summary>
    /// Fixed at four slots, each starting as null.
    /// </summary>
    public FileVo[] Files = new FileVo[4];

    public Vector2Int Resolution = new Vector2Int(1366, 768);

    public bool IsFullScreen = true;
}
