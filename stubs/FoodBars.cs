// Stand-in for the per-player food bars mod: it keeps each player's food and the food a cycle
// needs, and answers from them.
namespace IndividualFoodBars
{
    public static class Main
    {
        public static int[] playerFood = new int[4];
        public static int foodToHibernate = 4;

        public static bool IsMalnourished(int playerNumber) => playerFood[playerNumber] < foodToHibernate;
    }
}
