/*
 * Defines an internal quote model that carries only an integer ID field.
 */
namespace LordaTor.CMSQuote.DAL.Model
{
	internal class Quote
	{
		public int ID;
	}
}
