// Stand-in for the plug-in namespaces that game scripts import without using any of their types
// (HexGameEngine.General, EasyEditorFeatures, P31.PlayerProgress): one empty marker type each, so
// that the using directives compile.
namespace HexGameEngine.General
{
    internal static class GeneralNamespace
    {
    }
}

namespace EasyEditorFeatures
{
    internal static class EasyEditorNamespace
    {
    }
}

namespace P31.PlayerProgress
{
    internal static class PlayerProgressNamespace
    {
    }
}
