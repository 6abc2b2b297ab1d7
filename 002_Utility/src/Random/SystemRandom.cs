/*
 * Adapts System.Random to IRandomSource. It offers a lazily created shared instance, plus
 * instances that are seeded or wrap an existing generator. Samples come from NextDouble, in [0,
 * 1).
 */
using System;
using UnityEngine;

namespace Utility.Random
{
	public class SystemRandom : IRandomSource
    {
		private static SystemRandom _inst;

		public static SystemRandom Inst
		{
			get { return _inst ?? (_inst = new SystemRandom()); }
		}

		private System.Random rnd;

		public SystemRandom()
		{
			rnd = new System.Random();
		}

		public SystemRandom(int seed)
		{
			rnd = new System.Random(seed);
		}

		public SystemRandom(System.Random rnd)
		{
			this.rnd = rnd;
		}

		float IRandomSource.Sample()
		{
			return (float)rnd.NextDouble();
		}
	}
}
