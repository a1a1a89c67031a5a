/*
 * Template-linked effect lists, one for flags and one for skins.
 */
using System;
using System.Collections.Generic;
using Warship.PhotonPlugin.Common;

namespace Warship.Models.Data.Effects
{
    public class EffectsData 
    {
        public List<EffectData> Flags { get; set; }
        public List<EffectData> Skins { get; set; }
    }
}
