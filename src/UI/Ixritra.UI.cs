/*
 * Declares UI callback signatures for closing panels and for requesting structure or piece
 * rotations.
 */
using UnityEngine;
using Ixritra.Controller;

namespace Ixritra.UI{
	public delegate void MessagePanelClose();
	public delegate void Close(bool levelChanged,LevelMode levelMode, int selectedLevel);
	public delegate void RotateStructureRequest(float direction);
	public delegate void RotatePieceRequest(char axis);

}
