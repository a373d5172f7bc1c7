/*
 * Empty profile object that callers pass through ProdCalcLoad to a calculator's DoCalc.
 */
namespace Library
{
	public class ProdProfile
	{
	}
}
