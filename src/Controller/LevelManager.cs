/*
 * Keeps level progress in PlayerPrefs and builds levels into a PuzzleStructure. In INFINITY mode a
 * level comes from the generator. In the other mode it comes from a text resource. Stored keys get
 * a ".INFINITY" suffix in INFINITY mode, so the two modes keep separate records. Overloads without
 * a LevelMode argument use the mode saved by SetLevelMode, so that mode must be set before reading
 * or writing progress.
 */
using System;
using System.IO;
using UnityEngine;
using Ixritra.Generator;

namespace Ixritra.Controller {
	public class LevelManager {
		public string[] quotes;
		public LevelInfo currentLevel;

		int handmadeLevelCount = -1;

		public LevelManager() {
			int version = PlayerPrefs.GetInt ("VERSION", 0);
			// On a first run without the VERSION key, levels 30 down to 1 are scanned in the
			// current mode. The first level found with a time sets the max level, and lower levels
			// cannot raise it.
			if (version == 0) {
				// first time load, check for current levels and vet them
				for (int l = 30; l > 0; l--) {
					int prevTime = GetCompletitionTime (l);
					if (prevTime > 0) {
						SetMaxLevel (l);
					}
				}
			}
			PlayerPrefs.SetInt ("VERSION", 1);
		}

		public int HandmadeLevelCount() {
			// A value of -1 means the count has not yet been read from the resource.
			if (handmadeLevelCount == -1) {
				TextAsset file = Resources.Load<TextAsset>("Levels/count");
				handmadeLevelCount = int.Parse (file.text);
				Resources.UnloadAsset(file);
			}
			return handmadeLevelCount;
		}

		public string Quote() {
			Quotes ();
			return quotes[UnityEngine.Random.Range (0, quotes.Length - 1)];
		}

		public string[] Quotes() {
			if (quotes == null) {
				TextAsset file = Resources.Load<TextAsset>("quotes");
				StringReader reader = new StringReader(file.text);

				// The text is split on '\n', giving one quote per line.
				quotes = reader.ReadToEnd().Split("\n"[0]);
			}
			return quotes;
		}

		public LevelInfo LoadLevel (int level, PuzzleStructure structure, Material[] levelMaterialTable) {
			// clean structure
			foreach (Transform c in structure.transform) {
				// Destroy is deferred to the end of the frame, so the children are also detached
				// below to keep IndexPieces from seeing them.
				UnityEngine.Object.Destroy (c.gameObject);
			}
			structure.transform.DetachChildren ();
			structure.transform.rotation = Quaternion.identity;

			if (GetLevelMode() == LevelMode.INFINITY) {
				currentLevel = new LevelGenerator().Generate (level, structure, levelMaterialTable);
			} else {
				currentLevel = new LevelInfo ();
				currentLevel.index = level;

				// The level number is zero-padded to five digits, so level 7 reads "Levels/00007".
				TextAsset file = Resources.Load<TextAsset>("Levels/" + level.ToString ("D5"));
				StringReader reader = new StringReader(file.text);

				// camera position
				string[] get = reader.ReadLine ().Split (',');
				currentLevel.cameraPosition = new Vector3 (float.Parse(get[0]), float.Parse(get[1]), float.Parse(get[2]));

				// structure position
				get = reader.ReadLine ().Split (',');
				currentLevel.structurePosition = new Vector3 (float.Parse(get[0]), float.Parse(get[1]), float.Parse(get[2]));
				structure.transform.position = currentLevel.structurePosition;

				// pieces
				int count = int.Parse (reader.ReadLine ());
				// The piece count read above must match the number of piece lines that follow.
				// Otherwise the focus and message lines are misread.
				for (int i = 0; i < count; i++) {
					// type, x, y, z, angleX, angleY, angleZ, material
					get = reader.ReadLine ().Split (',');

					GameObject pieceResource = Resources.Load<GameObject> ("Pieces/" + get [0]);
					GameObject piece = UnityEngine.Object.Instantiate<GameObject> (pieceResource);
					piece.transform.SetParent (structure.transform);
					piece.transform.localPosition = new Vector3 (float.Parse (get [1]), float.Parse (get [2]), float.Parse (get [3]));
					piece.transform.localRotation = Quaternion.Euler (new Vector3 (float.Parse (get [4]), float.Parse (get [5]), float.Parse (get [6])));
					piece.GetComponent<Renderer>().material=levelMaterialTable[int.Parse(get[7])];
				}

				// focused positions
				get = reader.ReadLine ().Split (',');
				currentLevel.initialFocusedPosition = new Vector3 (float.Parse(get[0]), float.Parse (get[1]), float.Parse (get[2]));

				// message
				string line;
				// Lines have the form "Language=text". A line for the system language wins and
				// ends the scan, and English is the fallback. For example, with French as the
				// system language, "English=Hi" followed by "French=Salut" yields "Salut".
				while((line=reader.ReadLine())!=null) {
					string[] translation=line.Split(new char[]{'='});
					if (translation.Length == 2) {
						if (translation [0] == Application.systemLanguage.ToString ()) {
							currentLevel.message = translation [1];
							break;
						}
						if (translation [0] == SystemLanguage.English.ToString ()) {
							currentLevel.message = translation [1];
						}
					}
				}
				if (currentLevel.message != null) {
					// Turns the two-character escape into a real line break.
					currentLevel.message = currentLevel.message.Replace("\\n", "\n");
				}
				Resources.UnloadAsset (file);
			}

			structure.IndexPieces ();
			SetLevelIndex(currentLevel.index);

			return currentLevel;
		}

		string LevelModeSuffix(LevelMode levelMode) {
			// For example, level 3 in INFINITY mode uses the key "3.COMPLETITION_TIME.INFINITY".
			return levelMode == LevelMode.INFINITY ? ".INFINITY" : String.Empty;
		}

		string LevelModeSuffix() {
			return GetLevelMode() == LevelMode.INFINITY ? ".INFINITY" : String.Empty;
		}

		public int GetCompletitionTime(int level, LevelMode levelMode) {
			return PlayerPrefs.GetInt (level + ".COMPLETITION_TIME" + LevelModeSuffix(levelMode), 0);
		}

		public int GetCompletitionTime(int level) {
			return PlayerPrefs.GetInt (level + ".COMPLETITION_TIME" + LevelModeSuffix(), 0);
		}

		public void SetCompletitionTime(int level, int time) {
			int prevTime = GetCompletitionTime (level);
			// Zero means no record, so the first time is always stored. After that, only a lower
			// time replaces it.
			if (prevTime == 0 || prevTime > time) {
				PlayerPrefs.SetInt (level + ".COMPLETITION_TIME" + LevelModeSuffix(), time);
			}
		}

		public int GetCompletitionMoves(int level, LevelMode levelMode) {
			return PlayerPrefs.GetInt (level + ".COMPLETITION_MOVES" + LevelModeSuffix(levelMode), 0);
		}

		public int GetCompletitionMoves(int level) {
			return PlayerPrefs.GetInt (level + ".COMPLETITION_MOVES" + LevelModeSuffix(), 0);
		}

		public void SetCompletitionMoves(int level, int moves) {
			int prevMoves = GetCompletitionMoves (level);
			// Keeps the fewest moves, and a stored 0 counts as no record.
			if (prevMoves == 0 || prevMoves > moves) {
				PlayerPrefs.SetInt (level + ".COMPLETITION_MOVES" + LevelModeSuffix(), moves);
			}
		}

		public void SetLevelIndex(int index) {
			PlayerPrefs.SetInt("CURRENT_LEVEL" + LevelModeSuffix (), index);
		}

		public int GetLevelIndex(LevelMode levelMode) {
			return PlayerPrefs.GetInt("CURRENT_LEVEL" + LevelModeSuffix (levelMode), 1);
		}

		public int GetLevelIndex() {
			return PlayerPrefs.GetInt("CURRENT_LEVEL" + LevelModeSuffix (), 1);
		}

		public void SetMaxLevel(int max) {
			// Only raises the stored maximum and never lowers it.
			if (max > GetMaxLevel ()) {
				PlayerPrefs.SetInt ("MAX_LEVEL" + LevelModeSuffix (), max);
			}
		}

		public int GetMaxLevel() {
			return PlayerPrefs.GetInt ("MAX_LEVEL" + LevelModeSuffix (), 1);
		}

		public int GetMaxLevel(LevelMode levelMode) {
			return PlayerPrefs.GetInt ("MAX_LEVEL" + LevelModeSuffix (levelMode), 1);
		}

		public LevelMode GetLevelMode() {
			// The stored int is used as a position in the enum's value list, and SetLevelMode
			// writes the cast enum value there.
			return ((LevelMode[])Enum.GetValues (typeof(LevelMode))) [PlayerPrefs.GetInt ("LEVELMODE", 0)];
		}

		public void SetLevelMode(LevelMode levelMode) {
			PlayerPrefs.SetInt ("LEVELMODE", (int)levelMode);
		}

		public void ManualSave() {
			// Writes pending PlayerPrefs changes to disk.
			PlayerPrefs.Save ();
		}
	}
}
