/*
 * Holds an inclusive integer interval and checks whether a float, once rounded to an integer, lies
 * within it.
 */
using UnityEngine;
using System;

namespace Ixritra.Generator
{
    struct Range
    {
        public int max;
        public int min;

        public Range(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public bool Contains(float f)
        {
			// Halfway values round to the even integer, so with min 3, the value 2.5 becomes 2 and
			// fails.
			var i = Mathf.RoundToInt(f);
			return i >= min && i <= max;
        }
    }
}
