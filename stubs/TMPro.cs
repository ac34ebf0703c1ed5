// Plain stand-in for the engine's text package TMPro: not the package. The bench only opens the
// namespace; this one text type stands in it.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Text
    {
    }
}
