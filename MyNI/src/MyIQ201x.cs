/*
 * Empty class with only a default constructor; it holds no state.
 */
using NationalInstruments.VisaNS;
namespace MyNI
{
	class MyIQ201x
	{
		public MyIQ201x()
		{

		}
	}
}
