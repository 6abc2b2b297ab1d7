using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utility.Random;

namespace Utility.Random
{
	public static class RandomExtension
    {
		#region Data Type
		
		/*--- float ---*/
		public static float GetFloat(this IRandomSource rnd)
        {
            return rnd.Sample();
        }

		/* [from, to] */
		public static float GetFloat(this IRandomSource rnd, float from, float to)
		{
			// Example: from 2, to 6, sample 0.25 gives 3.
			return from + rnd.Sample() * (to - from);
		}

		/*--- int ---*/
		/* [from, to] */
		public static int GetInt(this IRandomSource rnd,int from, int to)
		{
			// Scales to the count of integers, then truncates. Example: from 1, to 3, sample 0.7:
			// (int)(0.7*3) = 2, giving 3. With Sample below 1, each of 1..3 gets one third.
			return from + (int)(rnd.Sample() * (1 + to - from));
		}

		/*--- bool ---*/
		public static bool GetBool(this IRandomSource rnd)
        {
            return GetBool(rnd, threshold: 0.5f);
        }

        /* P(result is true) = threshold, P(result is false) = 1-threshold */
        public static bool GetBool(this IRandomSource rnd, float threshold)
        {
            // A threshold of 0 never gives true; a threshold of 1 or more always does.
            return rnd.Sample() < threshold;
        }

		/*--- Vector3 ---*/
		public static Vector3 GetVector3(this IRandomSource rnd, Vector3 from, Vector3 to)
		{
			return new Vector3(rnd.GetFloat(from.x, to.x), rnd.GetFloat(from.y, to.y), rnd.GetFloat(from.z, to.z));
		}
		#endregion

		#region Weight Partition
		/// <summary>
		/// Those linear thresholds define some intervals and return the index of the interval which contains the sample float
		/// eg. dividing thresholds(must be sorted): [0.1f, 0.5f, 0.8f]. return 0 if input in [0,0.1]. return 1 if input is in [0.1, 0.5], return 2 if input is in [0.5, 0.8].
		/// </summary>
		/// <param name="thresholds">Thresholds which can divide the range into intervals</param>
		/// <returns>The interval index of the input</returns>
		public static int GetIndexFromThresholds(this IRandomSource rnd, IList<float> thresholds)
		{
			/*    thresholds[0]  thresholds[1]  thresholds[2]
			 *    	      V            V            V
			 *      XXXXXXX            X           XXX          XXXXXXXXXX
			 * 	  0		  |0        |1          |2         |3          |thresholdMax
			 */
			if (thresholds.Count <= 0)
			{
				return -1;
			}

			// The last threshold is the total, so each interval is picked in proportion to its
			// width.
			float thresholdMax = thresholds[thresholds.Count - 1];

			float rndFloat = rnd.GetFloat(0, thresholdMax);

			for (int i = 0; i < thresholds.Count; i++)
			{
				// Strict < means an interval of zero width, from two equal thresholds, is never
				// picked. With [0.1, 0.5, 0.8], a sample of 0.3 returns 1.
				if (rndFloat < thresholds[i])
				{
					return i;
				}
			}

			// Reached when the total is 0: the sample is 0 and no threshold exceeds it.
			return -1;
		}

		/// <summary>
		/// Get a random index of the list, whose weights are presented in weights list
		/// </summary>
		/// <param name="weights">A float value list which represents the probability of each index</param>
		/// <returns>The weighted index result</returns>
		public static int GetWeightedIndex(this IRandomSource rnd, IList<float> weights)
		{
			if (weights.Count <= 0)
			{
				return -1;
			}

			// Thresholds are running sums. Weights [1, 3, 1] give [1, 4, 5], so index 1 is picked
			// with chance 3/5.
			using (var thresholds = BufferList<float>.Spawn())
			{
				float sum = 0;
				for (int i = 0; i < weights.Count; i++)
				{
					sum += weights[i];
					thresholds.Add(sum);
				}

				return rnd.GetIndexFromThresholds(thresholds);
			}
		}

		/// <summary>
		/// Get a random element based on weights of each element.
		/// </summary>
		/// <typeparam name="T">the data type of the elements</typeparam>
		/// <param name="count">the number of elements</param>
		/// <param name="elementGetter_FromIndex">returns the element at an index</param>
		/// <param name="weightGetter_FromIndex">returns the weight at an index</param>
		/// <returns>The weighted element result</returns>
		public static T GetWeightedElement<T>(this IRandomSource rnd, int count, Func<int, T> elementGetter_FromIndex, Func<int, float> weightGetter_FromIndex)
		{
			if (count <= 0)
			{
				return default(T);
			}

			using (var thresholds = BufferList<float>.Spawn())
			{
				float sum = 0;

				for (int i = 0; i < count; i++)
				{
					sum += weightGetter_FromIndex(i);
					thresholds.Add(sum);
				}

				var id = rnd.GetIndexFromThresholds(thresholds);
				// When every weight is zero, the getter is called with -1.
				return elementGetter_FromIndex(id);
			}
		}

		/// <summary>
		/// Get a random element from the list based on weights of each element.
		/// </summary>
		/// <typeparam name="T">the data type of the list</typeparam>
		/// <param name="elements">the list</param>
		/// <param name="weights">weights for each index</param>
		/// <returns>The weighted element result</returns>
		public static T GetWeightedElement<T>(this IRandomSource rnd, IList<T> elements, IList<float> weights)
		{
			if (elements.Count <= 0)
			{
				return default(T);
			}

			using (var thresholds = BufferList<float>.Spawn())
			{
				float sum = 0;

				// Indexes come from weights, so the length of weights, not of elements, sets which
				// indexes can be drawn.
				for (int i = 0; i < weights.Count; i++)
				{
					sum += weights[i];
					thresholds.Add(sum);
				}

				var id = rnd.GetIndexFromThresholds(thresholds);

				return elements.TryGet(id, ListEX.ClampOption.None);
			}
		}

		/// <summary>
		/// Get a random element from the list based on weights of each element.
		/// </summary>
		/// <typeparam name="T">the data type of the list.</typeparam>
		/// <param name="elements">the list</param>
		/// <param name="func_getWeightFromElement">a function or lambda expression which return the weight of a element.</param>
		/// <returns>The weighted element result</returns>
		public static T GetWeightedElement<T>(this IRandomSource rnd, IList<T> elements, Func<T, float> func_getWeightFromElement)
		{
			if (elements.Count <= 0)
			{
				return default(T);
			}

			using (var thresholds = BufferList<float>.Spawn())
			{
				float sum = 0;
				for (int i = 0; i < elements.Count; i++)
				{
					float weight = func_getWeightFromElement(elements[i]);
					// Negative weights count as zero so the running sums never decrease.
					weight = weight < 0 ? 0 : weight;
					sum += weight;
					thresholds.Add(sum);
				}

				var id = rnd.GetIndexFromThresholds(thresholds);
				return elements.TryGet(id, ListEX.ClampOption.None);
			}

		}

		/// <summary>
		/// Get a random element from the list based on weights of each element, as <see cref="GetWeightedElement{T}(IRandomSource, IList{T}, Func{T, float})"/> does
		/// </summary>
		public static T GetWeightedElement<T>(this IList<T> elements, IRandomSource rnd, Func<T, float> func_getWeightFromElement)
		{
			return rnd.GetWeightedElement(elements, func_getWeightFromElement);
		}
		#endregion

		#region List Utility
		/// <summary>
		/// Shuffle the content of a list
		/// </summary>
		/// <typeparam name="T">the data type of the list</typeparam>
		/// <param name="list">the list to be shuffled</param>
		/// <param name="from">from index, inclusive</param>
		/// <param name="to">end index, inclusive, -1 means count-1</param>
		public static void Shuffle<T>(this IRandomSource rnd, IList<T> list, int from = 0, int to = -1)
		{
			if (list == null || list.Count <= 1)
			{
				return;
			}

			if (from < 0)
			{
				throw new Exception("from index must >=0");
			}

			// -1 stands for the last index.
			to = (to == -1) ? list.Count - 1 : to;

			if (to >= list.Count)
			{
				throw new Exception("to index must <list.count");
			}

			if (to < from)
			{
				throw new Exception("start index must > end index");
			}

			// [from, to]
			for (int i = from; i < to; i++)
			{
				var j = rnd.GetInt(i, to);

				var tmp = list[j];
				list[j] = list[i];
				list[i] = tmp;
			}
		}

		/// <summary>
		/// Shuffle the whole list with the random source, as <see cref="Shuffle{T}(IRandomSource, IList{T}, int, int)"/> does
		/// </summary>
		public static void Shuffle<T>(this IList<T> list, IRandomSource rnd)
		{
			rnd.Shuffle(list);
		}

		/// <summary>
		/// Get a random element in the list
		/// </summary>
		/// <typeparam name="T">the data type of the list</typeparam>
		/// <param name="list">the list</param>
		/// <returns></returns>
		public static T GetElement<T>(this IRandomSource rnd, IList<T> list)
		{
			// The index is drawn before the count check. For an empty list, GetInt(0, -1) returns
			// 0, which is not used.
			int index = rnd.GetInt(0, list.Count - 1);

			if (list.Count != 0)
				return list[index];
			else
				return default(T);
		}

		/// <summary>
		/// Get a random element in the list
		/// </summary>
		/// <typeparam name="T">the data type of the list</typeparam>
		/// <param name="enumerable">can be any type of enumerable</param>
		/// <returns></returns>
		public static T GetElement<T>(this IRandomSource rnd, IEnumerable<T> enumerable)
		{
			// Lists are used as they are; other enumerables are copied once.
			var list = enumerable as IList<T> ?? enumerable.ToList();

			return rnd.GetElement(list);
		}
		#endregion

		#region Math

		public static Vector2 GetPosition_UniformCircle(this IRandomSource rnd, float radius, Vector2 center = default(Vector2))
		{
			// A non-positive radius returns the center.
			if (radius <= 0)
			{
				return center;
			}

			float r1, r2;

			r1 = rnd.GetFloat(-radius, radius);
			r2 = rnd.GetFloat(-radius, radius);

			// Rejection sampling: a point drawn in the bounding square is kept only inside the
			// circle, which keeps the disk uniform. About 79% (pi/4) of draws are kept; each retry
			// recurses.
			if (r1 * r1 + r2 * r2 > radius * radius)
			{
				return GetPosition_UniformCircle(rnd, radius, center);
			}

			return center + new Vector2(r1, r2);
		}

		public static Vector2 GetPosition_UniformCircle(this IRandomSource rnd, Math.Circle circle)
		{
			return rnd.GetPosition_UniformCircle(circle.radius, circle.center);
		}

		public static Vector2 GetPosition_UniformRectangle(this IRandomSource rnd, float width, float height, Vector2 center = default(Vector2))
		{
			// A zero width or height also returns the center.
			if (width <= 0 || height <= 0)
			{
				return center;
			}

			float r1, r2;

			r1 = rnd.GetFloat(-width / 2, width / 2);
			r2 = rnd.GetFloat(-height / 2, height / 2);

			return center + new Vector2(r1, r2);
		}

		public static Vector2 GetPosition_UniformSquare(this IRandomSource rnd, float sideLength, Vector2 center = default(Vector2))
		{
			return rnd.GetPosition_UniformRectangle(sideLength, sideLength, center);
		}

		public static Vector3 GetPosition_UniformSphere(this IRandomSource rnd, float radius, Vector3 center = default(Vector3))
		{
			if (radius <= 0)
			{
				return center;
			}

			float r1, r2, r3;

			r1 = rnd.GetFloat(-radius, radius);
			r2 = rnd.GetFloat(-radius, radius);
			r3 = rnd.GetFloat(-radius, radius);

			// Same rejection as the circle. About 52% (pi/6) of draws in the cube fall inside the
			// sphere.
			if (r1 * r1 + r2 * r2 + r3 * r3 > radius * radius)
			{
				return GetPosition_UniformSphere(rnd, radius, center);
			}

			return center + new Vector3(r1, r2, r3);
		}

		public static Vector3 GetPosition_UniformSphere(this IRandomSource rnd, Math.Circle circle)
		{
			return rnd.GetPosition_UniformSphere(circle.radius, circle.center);
		}

		public static Vector3 GetPosition_UniformCuboid(this IRandomSource rnd, float width, float height, float length, Vector3 center = default(Vector3))
		{
			// Unlike the rectangle, zero sizes pass and give a flat or line-shaped box. Only
			// negative sizes return the center.
			if (width < 0 || height < 0 || length < 0)
			{
				return center;
			}

			float r1, r2, r3;

			r1 = rnd.GetFloat(-width / 2, width / 2);
			r2 = rnd.GetFloat(-height / 2, height / 2);
			r3 = rnd.GetFloat(-length / 2, length / 2);

			return center + new Vector3(r1, r2, r3);
		}

		public static Vector3 GetPosition_UniformCuboid(this IRandomSource rnd, Vector3 size, Vector3 center = default(Vector3))
		{
			return rnd.GetPosition_UniformCuboid(size.x, size.y, size.z, center);
		}

		public static Vector3 GetPosition_UniformCube(this IRandomSource rnd, float sideLength, Vector3 center = default(Vector3))
		{
			return rnd.GetPosition_UniformCuboid(sideLength, sideLength, sideLength, center);
		}
		#endregion
	}
}
