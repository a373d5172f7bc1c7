// Stand-in for WPF's PresentationFramework, which Mono lacks: only lets Mono bind ProdCalcLoad.Service. Nothing compiles against it.
namespace System.Windows
{
	/// <summary>
	/// Empty, unlike WPF's Window, which has Title and bounds.
	/// </summary>
	public class Window
	{
	}
}
