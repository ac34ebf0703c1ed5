// Plain stand-in for the asset-store localization library I2.Loc: not the library. A Localize
// component only keeps its term.
namespace I2.Loc
{
    public class Localize : UnityEngine.MonoBehaviour
    {
        public string Term;
    }
}
