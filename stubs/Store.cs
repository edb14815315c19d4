// Stand-in for the app store's in-app purchase service: no store can be reached here, so every
// purchase is answered unpaid. Only a test's own call to AnswerPaid makes it answer paid.
namespace Purchasing
{
    public static class Store
    {
        private static bool answerPaid;

        // Asks the store for a product; the callback gets the product id and whether it was paid.
        public static void Purchase(string productId, System.Action<string, bool> onResult)
        {
            UnityEngine.Debug.Log("STORE: PURCHASE " + productId + (answerPaid ? " PAID" : " UNPAID"));
            onResult(productId, answerPaid);
        }

        // For tests only.
        public static void AnswerPaid(bool paid)
        {
            answerPaid = paid;
        }
    }
}
