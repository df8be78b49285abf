// Stand-in for FxPro's quality enum (FxProNS.EffectsQuality), which cannot be had here: the field type of the game's
// BloomHelperParams; nothing in the game reads or sets a value of it.
namespace FxProNS
{
    public enum EffectsQuality { High, Normal, Fast, Fastest }
}
