/*
 * Pairs a betting spot with its staked amount and draw numbers.
 */
using System.Collections.Generic;

namespace Bingo
{
    [System.Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
        public List<float> betValues = new List<float>();
    }
}
