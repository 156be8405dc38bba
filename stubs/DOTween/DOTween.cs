// Stand-in for DOTween: the scripts name its namespace and call nothing of it, so the namespace
// alone is here. It is compiled with the scripts, since an empty namespace is seen only inside
// its own compilation.
namespace DG.Tweening
{
}
