// Stand-in of DOTween: the app only imports the namespace DG.Tweening.
namespace DG.Tweening
{
	internal class DOTween
	{
	}
}
