using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class SpriteAnimData : ScriptableObject
{
    [Serializable]
    public class AnimContent
    {
        public string Name;
        public Sprite ImageForAnimation;
    }

    public Color BronzeColor; //color for bronze sprite in "JackPot" board
    public Color SilverColor; //color for silver sprite in "JackPot" board
    public Color GoldColor; //color for gold sprite in "JackPot" board
    public Color VipColor; //color for "Vip" sprite in "JackPot" board

    public List<AnimContent> Bronze;
    public List<AnimContent> Silver;
    public List<AnimContent> Gold;
    public List<AnimContent> Vip;
}
