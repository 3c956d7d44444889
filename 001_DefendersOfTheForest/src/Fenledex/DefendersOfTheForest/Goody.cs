namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// One upgrade sold in the shop, bought in steps: each step costs its own price and adds Value.
    /// </summary>
    public class Goody
    {
        public string Group;
        public string Name;
        public float Value;
        public int[] Prices;
        /// <summary>
        /// The number of steps bought.
        /// </summary>
        public int Amount;

        public string FullName
        {
            get { return Group + "." + Name; }
        }

        public float GetTotalValue()
        {
            return Value * Amount;
        }
    }
}
