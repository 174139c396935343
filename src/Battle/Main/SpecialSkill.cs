/*
 * Holds a special skill's name, image, level and effect settings.
 */
using UnityEngine;
using Data.Gen;

namespace Battle.Main
{
    public class SpecialSkill
    {
        public string Name;
        public Texture Image;
        public int Level;
        public int AttributeId;
        public int EffectType;
        public int EffectValue;
        public float EffectTime;
        public bool AllowOverlap;
        public int EffectTarget;
        public string MotionKey;
        public string VoiceKey;

        public SpecialSkill()
        {
        }

        /// <summary>
        /// Releases only the Image reference; PlayerStatus.Dispose calls this.
        /// </summary>
        public void Dispose() 
        { 
			Image        = null; 
		}       
    }

}
