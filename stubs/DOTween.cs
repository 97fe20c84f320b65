// Stand-in for DOTween: src/ only names the namespace DG.Tweening in a using and calls none of it.
namespace DG.Tweening
{
    internal static class DOTween { }
}
