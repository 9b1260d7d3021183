/*
 * Links facial mindsets to animations through enum attributes: each Mindset member names an
 * Emotion, and each Emotion member names an animation clip. EmotionExtensions reads these
 * attributes through static per-value caches, and FacialEmotion wraps a Mindset so the facial
 * system can ask for its clip and priority.
 */
using System;
using FenvaVel.Types;
using static FenvaVel.Unity.FacialAnimation;
using static FenvaVel.Unity.Types;
using Squid.Extensions;
using UnityEngine;

namespace Squid.FacialAnimation {
    public class AnimNameAttribute : Attribute {
        private readonly string animName;

        public AnimNameAttribute(string animName) {
            this.animName = animName;
        }

        public string AnimName { get { return animName; } }
    }

    public class EmotionAttribute : Attribute {
        private readonly Emotion emotion;

        public EmotionAttribute(Emotion emotion) {
            this.emotion = emotion;
        }

        public Emotion Emotion { get { return emotion; } }
    }

    /// <summary>
    /// A marker only: a Mindset member carries it or not, and IsEnvironmental reports which.
    /// </summary>
    public class EnvironmentalAttribute : Attribute {
    }

    public class FacialEmotion : IEmotion {
        private readonly Mindset mindset;

        public FacialEmotion(Mindset mindset) {
            this.mindset = mindset;
        }

        /// <summary>
        /// Two lookups: mindset to emotion, then emotion to clip name.
        /// </summary>
        public string AnimName { get { return mindset.Emotion().AnimName(); } }

        /// <summary>
        /// Priority is the mindset's underlying enum number, so reordering or renumbering Mindset
        /// members changes which emotions outrank others.
        /// </summary>
        public int Priority { get { return ((int)mindset); } }

        public override string ToString() {
            return mindset.ToString();
        }
    }

    [Serializable]
    public class MindsetSavedAsString : NullableEnumSavedAsString<Mindset> {
        public MindsetSavedAsString() { }

        public MindsetSavedAsString(Mindset mindset)
            : base(mindset) { }
    }
}

namespace Squid.Extensions {
    using Squid.FacialAnimation;

    public static class EmotionExtensions {
        /// <summary>
        /// Unlike the emotion cache, the clip-name cache is built with "facialNeutral" alongside
        /// its selector.
        /// </summary>
        private static readonly AttributeValueCache<Emotion, AnimNameAttribute, string> sAnimNameCache = new AttributeValueCache<Emotion, AnimNameAttribute, string>(animNameAttrib => animNameAttrib.AnimName, "facialNeutral");
        private static readonly AttributeValueCache<Mindset, EmotionAttribute, Emotion> sEmotionCache = new AttributeValueCache<Mindset, EmotionAttribute, Emotion>(emotionAttrib => emotionAttrib.Emotion);
        /// <summary>
        /// Gathers every EnvironmentalAttribute on a member; any one makes the result true.
        /// </summary>
        private static readonly AttributeAggregateCache<Mindset, EnvironmentalAttribute, bool> sIsEnvironmentalCache = new AttributeAggregateCache<Mindset, EnvironmentalAttribute, bool>(environmentalAttribs => environmentalAttribs.Length > 0);

        public static string AnimName(this Emotion emotion) {
            return sAnimNameCache[emotion];
        }

        public static Emotion Emotion(this Mindset mindset) {
            return sEmotionCache[mindset];
        }

        public static bool IsEnvironmental(this Mindset mindset) {
            return sIsEnvironmentalCache[mindset];
        }

    }
}
