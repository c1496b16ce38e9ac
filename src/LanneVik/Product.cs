/*
 * Serializable product record holding a list of costs and a list of side effects. Each entry pairs
 * a related code with an amount.
 */
namespace LanneVik
{
    [System.Serializable]
    public class Product : Evrario.ServerObjectDocument
    {
        [System.Serializable]
        public class Cost
        {
            public string relatedCode;
            public int value;
        }

        [System.Serializable]
        public class SideEffect
        {
            public string relatedCode;
            public int quantity;
        }

        public Cost[] costs;
        public SideEffect[] sideEffects;
    }
}
