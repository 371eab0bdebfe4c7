/*
 * Declares shared controller types: a level mode enum, signatures for puzzle solved, started and
 * unloaded callbacks, and two data-only structs for level setup and player interaction.
 */
using UnityEngine;
using Ixritra.UI;

namespace Ixritra.Controller {
	public enum LevelMode{ HANDMADE, INFINITY };
	public delegate void PuzzleSolved(int completitionTime, int moveCount);
	public delegate void PuzzleStart(LevelInfo level);
	/// <summary>
	/// Unloading passes only a level number, while starting passes a full LevelInfo.
	/// </summary>
	public delegate void PuzzleUnloaded(int level);

	public struct LevelInfo {
		public int index;
		public Vector3 cameraPosition;
		public Vector3 initialFocusedPosition;
		public Vector3 structurePosition;
		public string message;
	}

	public struct PuzzleInteraction {
		public GameObject pieceClicked;
		public GameObject pieceDragged;
		public Vector3 dragMovement;
		public float structureZ;
		public float cameraFovChange;
		public Vector2 cameraTranslate;
		public bool fired;
	}
}
