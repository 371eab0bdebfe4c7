/*
 * Declares a generic delegate that reports a changed option value of type T.
 */
using UnityEngine;

namespace Ixritra{
	public delegate void OptionChanged<T>(T value);
}
