/*
 * Per-piece progress of coin and power-up placement, handed from each path piece to the next
 * through Copy.
 */
using Assets.Scripts.Helper;

namespace Assets.Scripts.Model.Level
{
	public class CoinGeneratorState
	{
		public bool IsGenerating;
		public int CoinCount;
		public float CoinDistance;
		public float PowerUpDistance;
		public PoolArrayStack<PoolObject> SingleCoinPool;
		public PoolArrayStack<PoolObject> DoubleCoinPool;
		public PoolArrayStack<PoolObject> TripleCoinPool;

        /// <summary>
        /// Copies the pool references, so a piece and its source point at the same pools.
        /// </summary>
        public void Copy(CoinGeneratorState src)
		{
			IsGenerating = src.IsGenerating;
			CoinCount = src.CoinCount;
			CoinDistance = src.CoinDistance;
			PowerUpDistance = src.PowerUpDistance;
			SingleCoinPool = src.SingleCoinPool;
			DoubleCoinPool = src.DoubleCoinPool;
			TripleCoinPool = src.TripleCoinPool;
		}

		public void Reset()
		{
			IsGenerating = false;
			CoinCount = 0;
			CoinDistance = 0;
			PowerUpDistance = 0;
			SingleCoinPool = null;
			DoubleCoinPool = null;
			TripleCoinPool = null;
		}
	}
}
