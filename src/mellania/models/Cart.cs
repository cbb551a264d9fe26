/*
 * Coin balance and the counts of three shop items, changed by ShopController.
 */
namespace mellania.models
{
	public class Cart
	{
		public int coin;
		public int spider;
		public int popcorn;
		public int cookie;
	}
}
