namespace Coffee.UIExtensions
{
    /// <summary>
    /// Interface for implementing ParameterTexture.
    /// </summary>
    public interface IParameterTexture
    {
        /// <summary>
        /// Parameter index.
        /// </summary>
        int parameterIndex { get; set; }

        /// <summary>
        /// Attached parameter texture.
        /// </summary>
        ParameterTexture ptex { get; }
    }
}
