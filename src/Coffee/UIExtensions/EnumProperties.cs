/*
 * Option enums for UI effect settings (blur, effect area, effect, color and shadow style), each
 * value given explicitly.
 */
namespace Coffee.UIExtensions
{
    /// <summary>
    /// None sits at zero, so an unset field defaults to no blur.
    /// </summary>
    public enum BlurMode
    {
        None = 0,
        FastBlur = 1,
        MediumBlur = 2,
        DetailBlur = 3,
    }

    public enum EffectArea
    {
        RectTransform = 0,
        Fit = 1,
        Character = 2,
    }

    public enum EffectMode
    {
        None = 0,
        Grayscale = 1,
        Sepia = 2,
        Nega = 3,
        Pixel = 4,
    }

    public enum ColorMode
    {
        Multiply = 0,
        Fill = 1,
        Add = 2,
        Subtract = 3,
    }

    public enum ShadowStyle
    {
        /// <summary>
        /// A zero value here likewise means no shadow by default.
        /// </summary>
        None = 0,
        Shadow = 1,
        Outline = 2,
        Outline8 = 3,
        Shadow3 = 4,
    }
}
