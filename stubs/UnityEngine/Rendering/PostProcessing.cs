// Stand-in for UnityEngine.Rendering.PostProcessing (the post-processing stack): a volume holds a profile of effect
// settings, each with parameters that keep their value and override state; the layer keeps its antialiasing mode.
// Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;

        /// <summary>Sets the value and marks it as overriding.</summary>
        public void Override(T x) { overrideState = true; value = x; }
    }

    public sealed class BoolParameter : ParameterOverride<bool> { }
    public sealed class FloatParameter : ParameterOverride<float> { }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter();
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings { }
    public sealed class Bloom : PostProcessEffectSettings { }
    public sealed class ColorGrading : PostProcessEffectSettings { }
    public sealed class Vignette : PostProcessEffectSettings { }
    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
                if (s is T found) { outSetting = found; return true; }
            outSetting = null;
            return false;
        }

        public PostProcessEffectSettings AddSettings(PostProcessEffectSettings effect)
        {
            if (effect == null) throw new ArgumentNullException(nameof(effect));
            foreach (PostProcessEffectSettings s in settings)
                if (s.GetType() == effect.GetType()) throw new InvalidOperationException("An effect of type " + effect.GetType().Name + " already exists in the profile");
            settings.Add(effect);
            return effect;
        }

        public void RemoveSettings<T>() where T : PostProcessEffectSettings
        {
            int i = settings.FindIndex(s => s is T);
            if (i < 0) throw new InvalidOperationException("No effect of type " + typeof(T).Name + " in the profile");
            settings.RemoveAt(i);
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }

        public Antialiasing antialiasingMode = Antialiasing.None;
    }
}
