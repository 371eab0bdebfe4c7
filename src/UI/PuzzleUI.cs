using UnityEngine;

namespace Ixritra.UI{
	/// <summary>
	/// The screen's buttons call these methods; the controller listens to the events.
	/// </summary>
	public class PuzzleUI : MonoBehaviour {
		public event RotatePieceRequest RotatePieceRequested = delegate { };
		public event RotateStructureRequest RotateStructureRequested = delegate { };

		/// <summary>
		/// The piece buttons pass the axis "x", "y" or "z".
		/// </summary>
		public void RotatePiece(string axis) {
			RotatePieceRequested(axis[0]);
		}

		/// <summary>
		/// The structure buttons pass the direction 1 or -1.
		/// </summary>
		public void RotateStructure(float direction) {
			RotateStructureRequested(direction);
		}
	}
}
