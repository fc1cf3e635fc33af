/*
 * Actor contract built on IUnit plus property events keyed by ActorProType, so listeners such as
 * health bars and buff triggers can subscribe per property. It groups progression, five survival
 * values, work-related speeds, idea and action state, speech and thought bubbles, equipment and
 * package handling, and stat modifiers drawn from equipment, natures and buffs. Implementations
 * are set up through Init with an ActorVo.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色接口
/// </summary>
public interface IActor : IUnit, IEventListener<ActorProType>
{
    void Init(ActorVo vo);
    int Level { get; set; }
    int Exp { get; set; }
    int TotalExp { get; }
    int Gold { get; set; }
    int Energy { get; set; }
    int Health { get; set; }
    int Satiation { get; set; }
    int Recreation { get; set; }
    int Happiness { get; set; }
    float MoveSpeed { get; }
    float WorkSpeed { get; }
    float ResearchSpeed { get; }
    float ShoppingSpeed { get; }
    float IdleTime { get; set; }
    float WorkProgress { get; set; }
    long EntryBuildId { get; set; }
    Vector3 LocalPosition { get; }
    UnitProVo BaseProVo { get; }
    IdeaStateType IdeaStateType { get; set; }
    ActionStateType ActionState { get; set; }
    IdeaHandler IdeaHandler { get; }
    List<Actor.NatureConfigLO> Natures { get; }
    int PackageItemAmount { get; }
    List<Actor.IdeaParserConfigLO> GetIdeas();
    void FreeActor();
    void ChangeActionState(ActionStateType type);
    void ChatPop(string desc, float cd);
    void ThinkPop(ActorFeelingType type, float duration, float cd);
    int PopRewardLogs();
    bool IsValidWorkRect(BuildProxy proxy);
    float GetWorkDistance(BuildProxy proxy);
    SkinVo GetSkinVo();
    ItemVoData GetUsingEquip(ItemType type);
    int GetUsingEquipFixPro(ActorProType type);
    void EquipItem(ItemVoData item);
    bool HasItem(int id, int amount);
    void AddItemToPackage(ItemVoData voData);
    void RemoveItemFromPackage(int id, int amount);
    void ClearPackage();
    float GetNatureFixProRate(ActorProType type);
    float GetNatureFixRewardRate(RewardType type);
    int GetBuffFixPro(ActorProType type);
    BuffParser GetBuffParser(string tag);
    /// <summary>
    /// Both parameters are optional: when omitted, the type is ActorProType.Null and fillColor is
    /// true.
    /// </summary>
    List<string> GetBuffDesc(ActorProType type = ActorProType.Null, bool fillColor = true);
}
