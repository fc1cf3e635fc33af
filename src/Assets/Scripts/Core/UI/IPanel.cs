/*
 * The contract UIManager drives for a screen: Init from a type, open with arguments, show or hide,
 * place by LayerSort, and play or stop open and close animations, with flags for camera lock and
 * time pause.
 */
using System;
using UnityEngine;

/// <summary>
/// UIManager管理的界面接口
/// </summary>
public interface IPanel
{
    void Init(Type uiType);
    void Open(object[] args = null);
    void Show();
    void Hide();
    string GetPrefabName();
    GameObject DisplayObject { get; }
    int LayerSort { get; set; }
    void ResetLayout();
    void PlayOpenAnimation();
    void PlayCloseAnimation(bool isDestroy);
    void StopPanelAnimation(bool isReset);
    void BindAnimation(IUIAnimation animation);
    bool IsPlayingUiAnimation { get; }
    bool IsLockCamera { get; }
    bool IsPauseTime { get; }
}
