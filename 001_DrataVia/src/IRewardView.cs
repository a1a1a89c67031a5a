using UnityEngine;

/// <summary>
/// What the UI shows of a reward.
/// </summary>
public interface IRewardView
{
    string GetDescription();
    string GetType();
    string GetKind();
    string GetFullType();
    Sprite GetIcon();
    bool GetMultiContains();
    int GetValue();
}
