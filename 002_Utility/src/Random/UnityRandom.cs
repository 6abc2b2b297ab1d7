/*
 * Adapts UnityEngine.Random to IRandomSource through a lazily created shared instance.
 */
using System;
using UnityEngine;

namespace Utility.Random
{
	public class UnityRandom : IRandomSource
	{
		// whether [0,1)
		private static UnityRandom _inst;

		public static UnityRandom Inst
		{
			get { return _inst ?? (_inst = new UnityRandom()); }
		}

		float IRandomSource.Sample()
		{
			float ret;
			// Random.value can return 1, so the value is redrawn until it is below 1, keeping
			// samples in [0, 1).
			do
			{
				ret = UnityEngine.Random.value;
			} while (ret == 1);

			return ret;
		}
	}
}
