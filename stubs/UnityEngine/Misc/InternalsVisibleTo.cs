// Stand-in for the engine's own access to asset data: lets the start (host) and the tests reach the stand-in's
// internal setters, e.g. the length of a placeholder AudioClip, AnimationClip, VideoClip or MovieTexture.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("Tests")]
