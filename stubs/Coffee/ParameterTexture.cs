// Stand-in for Coffee.UIExtensions.ParameterTexture (the texture that effect shaders read their settings
// from). src only names it, in IParameterTexture.ptex, and reads nothing from it, so it has no members.
namespace Coffee.UIExtensions
{
    public class ParameterTexture { }
}
