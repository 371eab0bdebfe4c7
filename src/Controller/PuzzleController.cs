/*
 * Runs one 3D rotation puzzle: it loads a level, animates the pieces and camera into place, turns
 * player input into piece or structure rotations, and plays a solve sequence once every piece is
 * connected. Each frame, Update asks PuzzleInput for a PuzzleInteraction and passes it to
 * ProccessInput, which focuses pieces, starts rotation coroutines, zooms and pans the camera, or
 * moves to another level after a solve. The flags interactable, solved and halted gate that flow:
 * rotation coroutines clear interactable until they finish, and solving sets solved and starts a
 * timer that must run out before the next level can be chosen. Level start, weather and solve
 * effects all pick table entries from the current level index with the same wrapping formula.
 */
using System;
using System.Collections;
using Ixritra.UI;
using UnityEngine;

namespace Ixritra.Controller
{
  public class PuzzleController : MonoBehaviour
  {
    [SerializeField]
    private PuzzleUI puzzleUI;
    [SerializeField]
    private PuzzleStructure structure;
    [SerializeField]
    private Animator[] animators;
    [SerializeField]
    private AudioSource soundSource;
    [SerializeField]
    private AudioClip sfxSolve;
    [SerializeField]
    private AudioClip sfxConnect;
    [SerializeField]
    private AudioClip sfxInitialize;
    [SerializeField]
    private AudioClip[] sfxBeeps;
    [SerializeField]
    private GameObject[] backgroundFXTable;
    [SerializeField]
    private Color[] levelColorTable;
    [SerializeField]
    private Material unsolvedPieceMaterial;
    [SerializeField]
    private Material[] levelMaterialTable;
    [SerializeField]
    private Material[] levelSolvedMaterialTable;
    [SerializeField]
    private GameObject particleConnection;
    [SerializeField]
    private GameObject backgroundRootObject;
    [SerializeField]
    private GameObject plainBackgroundRootObject;
    /// <summary>
    /// Reset to zero when a level finishes loading, added to in Update, and stored as whole seconds
    /// when the puzzle is solved.
    /// </summary>
    private float timeElapsed;
    private int moveCount;
    private bool solved;
    /// <summary>
    /// Set to 4 on a solve and counted down in Update; ProccessInput accepts the advance tap only
    /// once this is below zero, so about four seconds after solving.
    /// </summary>
    private float solvedWaitTime;
    private GameObject focusedPiece;
    /// <summary>
    /// Cleared while a piece or the structure is turning, and during level load and after a solve,
    /// so overlapping rotations are refused.
    /// </summary>
    private bool interactable;
    public bool halted;
    private PuzzleInput puzzleInput;
    public LevelManager levelManager;
    private const float cameraDefaultFov = 65;
    private const float animationSpeed = 3.0f;
    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without any subscriber.
    /// </summary>
    public event PuzzleSolved OnPuzzleSolve = (a, b) => { };
    public event PuzzleUnloaded OnPuzzleUnload = (a) => { };
    public event PuzzleStart OnPuzzleStarting = (a) => { };
    public event PuzzleStart OnPuzzleStarted = (a) => { };

    /// <summary>
    /// Builds the level manager and input reader, wires the UI buttons and option change handlers,
    /// then loads the saved level and mode through ChangeLevel.
    /// </summary>
    private void Start()
    {
      levelManager = new LevelManager();
      puzzleInput = new PuzzleInput();
      puzzleUI.RotatePieceRequested += RotateFocusedPiece;
      puzzleUI.RotateStructureRequested += RotateStructure;
      solved = false;
      interactable = true;
      halted = false;

      // Exactly one of the two backgrounds is active, matching the option; the change handler
      // below keeps them in step.
      backgroundRootObject.SetActive(Options.Get().IsBackgroundEnabled());
      plainBackgroundRootObject.SetActive(!Options.Get().IsBackgroundEnabled());

      if (Options.Get().IsSocialEnabled()) SocialManager.Connect(levelManager);

      Options.Get().OnSocialChange += (value) =>
      {
        if (value) SocialManager.Connect();
        else SocialManager.Disconnect();
      };

      Options.Get().OnWeatherChange += (value) =>
      {
        // Level 1 maps to entry 0, and higher indices wrap around the table. This must pick the
        // same entry that level start activated, so it takes the same Math.Abs.
        int backgroundFXIndex = Math.Abs((levelManager.currentLevel.index - 1) % backgroundFXTable.Length);
        backgroundFXTable[backgroundFXIndex].SetActive(value);
      };

      Options.Get().OnBackgroundChange += (value) =>
      {
        backgroundRootObject.SetActive(value);
        plainBackgroundRootObject.SetActive(!value);
      };

      ChangeLevel(levelManager.GetLevelIndex(), levelManager.GetLevelMode());
    }

    /// <summary>
    /// Time keeps accumulating while halted; only input reading is skipped.
    /// </summary>
    private void Update()
    {
      if (!halted) ProccessInput(puzzleInput.ReadInteraction());
      if (Input.GetKey(KeyCode.Escape)) Application.Quit();

      timeElapsed += Time.deltaTime;
      solvedWaitTime -= Time.deltaTime;
    }

    /// <summary>
    /// Raises the unload event with the outgoing level's index before the new level replaces it,
    /// then clears solved, which also ends the solved spin coroutine.
    /// </summary>
    public void ChangeLevel(int level, LevelMode levelMode)
    {
      OnPuzzleUnload(levelManager.currentLevel.index);
      levelManager.SetLevelMode(levelMode);
      levelManager.LoadLevel(level, structure, levelMaterialTable);
      levelManager.SetMaxLevel(level);
      solved = false;
      StartCoroutine(CoroutineInitializeLevel());
      SocialManager.ProccessAchievements(levelManager);
      SocialManager.ReportInfinityLevelPlayed(levelManager);
      levelManager.ManualSave();
    }

    /// <summary>
    /// Pieces are first pushed to z = -10 and then slid back one by one, 0.1 s apart, to their own
    /// z; after that the sky and fog fade to the level colour and play is enabled.
    /// </summary>
    private IEnumerator CoroutineInitializeLevel()
    {
      OnPuzzleStarting(levelManager.currentLevel);
      soundSource.clip = sfxInitialize;
      soundSource.Play();
      StartCoroutine(CoroutinePositionCamera());

      int i = 0;
      float[] originalZ = new float[structure.transform.childCount];
      foreach (Transform child in structure.transform)
      {
        originalZ[i++] = child.gameObject.transform.position.z;
        child.gameObject.transform.position = new Vector3(child.gameObject.transform.position.x, child.gameObject.transform.position.y, -10);
      }
      i = 0;
      foreach (Transform child in structure.transform)
      {
        StartCoroutine(CoroutineMoveToZ(child.gameObject.transform, originalZ[i++]));
        yield return new WaitForSeconds(0.1f);
      }

      foreach (Animator anim in animators)
      {
        if (anim.isInitialized)
          anim.SetBool("solved", false);
      }

      // Example with a 4-entry colour table: level 1 gives (0 % 4) = 0 and level 6 gives 5 % 4 =
      // 1; Math.Abs turns a negative remainder, such as -1 for level 0, into a valid index.
      int colorTableIndex = Math.Abs((levelManager.currentLevel.index - 1) % levelColorTable.Length);
      int backgroundFXIndex = Math.Abs((levelManager.currentLevel.index - 1) % backgroundFXTable.Length);

      if (Options.Get().IsWeatherEnabled()) backgroundFXTable[backgroundFXIndex].SetActive(true);

      Color startColor = Camera.main.backgroundColor;
      float fogDensity = RenderSettings.fogDensity;
      // Each pass adds 0.01 to t and then the frame time times 3, so the fade takes at most 100
      // steps; the final values are set after the loop because t can stop short of 1.
      for (float t = 0; t < 1;)
      {
        RenderSettings.fogDensity = Mathf.Lerp(fogDensity, 0.08f, t);
        var color = Color.Lerp(startColor, levelColorTable[colorTableIndex], t += 0.01f);
        Camera.main.backgroundColor = color;
        RenderSettings.fogColor = color;
        yield return new WaitForSeconds(0.01f);

        t += Time.deltaTime * animationSpeed;
      }
      RenderSettings.fogDensity = 0.08f;
      Camera.main.backgroundColor = levelColorTable[colorTableIndex];
      RenderSettings.fogColor = levelColorTable[colorTableIndex];
      // The focused piece is only set after the intro, so the Focused layer is applied to the
      // level's starting piece.
      SetFocusedPiece(structure.GetPiece(levelManager.currentLevel.initialFocusedPosition).gameObject);
      interactable = true;
      timeElapsed = 0;
      moveCount = 0;
      soundSource.clip = null;

      OnPuzzleStarted(levelManager.currentLevel);
    }

    /// <summary>
    /// Runs alongside the intro, easing the camera from wherever it was to the level's position and
    /// the default 65 degree field of view.
    /// </summary>
    private IEnumerator CoroutinePositionCamera()
    {
      float cameraInitialFov = Camera.main.fieldOfView;
      Vector3 cameraInitialPos = Camera.main.transform.position;
      for (float i = 0; i <= 1; i += Time.deltaTime * animationSpeed)
      {
        Camera.main.transform.position = Vector3.Lerp(cameraInitialPos, levelManager.currentLevel.cameraPosition, i);
        Camera.main.fieldOfView = Mathf.Lerp(cameraInitialFov, cameraDefaultFov, i);
        yield return new WaitForSeconds(0.01f);
      }
      Camera.main.transform.position = levelManager.currentLevel.cameraPosition;
      Camera.main.fieldOfView = cameraDefaultFov;
    }

    /// <summary>
    /// Moves the piece forward at 30 units per second until it reaches z, then snaps it exactly; if
    /// it already sits at or past z the loop is skipped and only the snap runs.
    /// </summary>
    private IEnumerator CoroutineMoveToZ(Transform transform, float z)
    {
      while (transform.position.z < z)
      {
        transform.position += new Vector3(0, 0, Time.deltaTime * 30);
        yield return new WaitForSeconds(0.001f);
      }
      transform.position = new Vector3(transform.position.x, transform.position.y, z);
    }

    public bool isSolved()
    {
      return solved;
    }

    public void RotateStructure(float value)
    {
      if (!interactable) return;
      StartCoroutine(CoroutineRotateStructure(value));
    }

    /// <summary>
    /// The target is found by really rotating 90 degrees about the structure's up axis, reading the
    /// result, then lerping from the saved start; only the sign of value matters.
    /// </summary>
    private IEnumerator CoroutineRotateStructure(float value)
    {
      interactable = false;
      Quaternion initialRotation = structure.gameObject.transform.rotation;
      structure.gameObject.transform.RotateAround(structure.gameObject.transform.position, structure.gameObject.transform.up, Mathf.Sign(value) * 90);
      Quaternion targetRotation = structure.gameObject.transform.rotation;

      for (float i = 0; i < 1; i += Time.deltaTime * animationSpeed)
      {
        structure.gameObject.transform.rotation = Quaternion.Lerp(initialRotation, targetRotation, i);
        yield return new WaitForSeconds(0.001f);
      }
      structure.gameObject.transform.rotation = targetRotation;
      interactable = true;
    }

    public void RotateFocusedPiece(char axis)
    {
      RotateFocusedPiece(axis, 1);
    }

    /// <summary>
    /// Axes are given in screen terms and remapped by the structure's current yaw so a drag turns
    /// the piece the way the player sees it.
    /// </summary>
    public void RotateFocusedPiece(char axis, float dir)
    {
      if (!interactable) return;
      if (focusedPiece == null) return;
      Vector3 rot = structure.transform.rotation.eulerAngles;
      // Yaw near 90 or 270 degrees means the structure has turned a quarter, so x and z trade
      // places.
      if ((rot.y > 60 && rot.y < 120) || (rot.y < 300 && rot.y > 240))
      {
        if (axis == 'z') axis = 'x';
        else if (axis == 'x') axis = 'z';
      }
      // The direction flips near 180 (x) or 270 (z) degrees, in the same 30-degree windows as the
      // swap above, since the yaw read back from the rotation is rarely exact.
      if ((rot.y > 150 && rot.y < 210 && axis == 'x') || (rot.y < 300 && rot.y > 240 && axis == 'z')) dir *= -1;
      if (axis == 'x') StartCoroutine(CoroutineRotatePiece(focusedPiece, structure.transform.right, dir));
      else if (axis == 'y') StartCoroutine(CoroutineRotatePiece(focusedPiece, structure.transform.up, dir));
      else if (axis == 'z') StartCoroutine(CoroutineRotatePiece(focusedPiece, structure.transform.forward, dir));
    }

    /// <summary>
    /// Turns the piece 90 degrees about the given world axis, then compares its connections before
    /// and after to play a connect effect for each slot that gained or changed its neighbour.
    /// </summary>
    private IEnumerator CoroutineRotatePiece(GameObject piece, Vector3 axis, float sign)
    {
      interactable = false;
      moveCount++;
      // Random.Range with ints excludes the upper bound, so any beep in the array can be chosen.
      soundSource.clip = sfxBeeps[UnityEngine.Random.Range(0, sfxBeeps.Length)];
      soundSource.Play();
      PieceInfo pi = piece.GetComponent<PieceInfo>();
      PieceInfo[] currentConnectedPieces = pi.GetConnectedPieces();
      Quaternion baseRotation = piece.transform.rotation;
      piece.transform.RotateAround(piece.transform.position, axis, 90 * sign);
      Quaternion targetRotation = piece.transform.rotation;

      for (float i = 0; i < 1; i += Time.deltaTime * animationSpeed)
      {
        piece.transform.rotation = Quaternion.Lerp(baseRotation, targetRotation, i);
        yield return new WaitForSeconds(0.01f);
      }
      piece.transform.rotation = targetRotation;
      PieceInfo[] newConnectedPieces = pi.GetConnectedPieces();

      // Slots are matched by index, so both arrays from GetConnectedPieces are read as the same
      // layout of connection slots.
      for (int i = 0; i < currentConnectedPieces.Length; i++)
      {
        if ((newConnectedPieces[i] != null && currentConnectedPieces[i] == null)
        ||  (newConnectedPieces[i] != null && currentConnectedPieces != null && newConnectedPieces[i].transform.position != currentConnectedPieces[i].transform.position))
        {
          GameObject fx = Instantiate(particleConnection);
          // The stored connection vector is in the piece's local frame, so it is rotated by the
          // piece's new rotation; the effect sits halfway along it, facing outward, and is
          // destroyed after 2 seconds.
          Vector3 connectionPosition = piece.transform.rotation * pi.GetConnections()[i];
          fx.transform.position = piece.transform.position + connectionPosition / 2;
          fx.transform.rotation = Quaternion.LookRotation(connectionPosition);
          Destroy(fx, 2);
          soundSource.clip = sfxConnect;
          soundSource.Play();
        }
      }

      // On a full connection interactable stays false; the solve sequence takes over and play
      // resumes only through a level change.
      if (structure.FullyConnected())
      {
        Debug.Log("Puzzle Solved");
        StartCoroutine(CoroutineSolvedPuzzle());
      }
      else interactable = true;
    }

    /// <summary>
    /// Focus is shown through the layer: the old piece goes back to Default and the new one, if
    /// any, moves to Focused.
    /// </summary>
    private void SetFocusedPiece(GameObject piece)
    {
      if (focusedPiece != null) focusedPiece.layer = LayerMask.NameToLayer("Default");
      focusedPiece = piece;
      if (piece != null) focusedPiece.layer = LayerMask.NameToLayer("Focused");
    }

    private void ProccessInput(PuzzleInteraction pi)
    {
      // If this level is solved, and the player has waited for the solved feedback to advance/repeat...
      if (solved && pi.fired && solvedWaitTime < 0)
      {
        // If the game is in main levels mode.
        if (levelManager.GetLevelMode() == LevelMode.HANDMADE)
        {
          // It it's the last level, start 2nd mode from level 1.
          if (levelManager.currentLevel.index == levelManager.HandmadeLevelCount()) ChangeLevel(1, LevelMode.INFINITY);
          // If it's not the last level, just advance to the next level, but cycle if exceeds overall number of levels.
          else ChangeLevel((levelManager.currentLevel.index + 1) > levelManager.HandmadeLevelCount() ? 1 : levelManager.currentLevel.index + 1, levelManager.GetLevelMode());
          return;
        }
        else ChangeLevel(levelManager.currentLevel.index + 1, levelManager.GetLevelMode());
      }

      else if (interactable && !solved)
      {
        // Only one drag axis is used per interaction, checked in x, y, z order; horizontal drags
        // turn about y and vertical drags about x.
        if (pi.pieceDragged != null)
        {
          if (pi.dragMovement.x != 0)
          {
            SetFocusedPiece(pi.pieceDragged);
            RotateFocusedPiece('y', pi.dragMovement.x);
          }
          else if (pi.dragMovement.y != 0)
          {
            SetFocusedPiece(pi.pieceDragged);
            RotateFocusedPiece('x', pi.dragMovement.y);
          }
          else if (pi.dragMovement.z != 0)
          {
            SetFocusedPiece(pi.pieceDragged);
            RotateFocusedPiece('z', pi.dragMovement.z);
          }
        }
        else if (pi.pieceClicked != null)
        {
          if (focusedPiece != pi.pieceClicked) SetFocusedPiece(pi.pieceClicked);
        }

        // Pinch changes the field of view by 0.2 degrees per pixel of change in finger distance,
        // kept within 55 to 90.
        if (pi.cameraFovChange != 0)
          Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView + pi.cameraFovChange * 0.2f, 55, 90);

        // 0 at a 90 degree view and 1 at 55; for example 72.5 degrees gives 0.5, so the panned
        // position is blended halfway from the level's camera position, and panning has less reach
        // the wider the view.
        float percentageZoom = (90 - Camera.main.fieldOfView) / 35;
        // Each pixel of pinch midpoint motion moves the camera 0.05 units, kept within -1 to 1 on
        // each axis.
        float newXPos = Mathf.Clamp(Camera.main.transform.position.x + (pi.cameraTranslate.x * 0.05f), -1, 1);
        float newYPos = Mathf.Clamp(Camera.main.transform.position.y + (pi.cameraTranslate.y * 0.05f), -1, 1);
        if (newXPos != 0 && newYPos != 0)
        {
          Vector3 newPosition = new Vector3(newXPos, newYPos, Camera.main.transform.position.z);
          newPosition = Vector3.Lerp(levelManager.currentLevel.cameraPosition, newPosition, percentageZoom);
          Camera.main.transform.position = newPosition;
        }
      }
    }

    public void SetBackgroundAnimationEnabled(bool active)
    {
      foreach (Animator anim in animators) anim.enabled = active;
    }

    /// <summary>
    /// Records time and moves, plays the solve sound, raises the solve event, swaps every renderer
    /// in the structure to the level's solved material and fades sky and fog to white while the
    /// camera drifts back slightly.
    /// </summary>
    private IEnumerator CoroutineSolvedPuzzle()
    {
      solved = true;
      solvedWaitTime = 4f;
      interactable = false;

      SetFocusedPiece(null);

      // Elapsed time is cut to whole seconds for both the record and the event.
      levelManager.SetCompletitionTime(levelManager.currentLevel.index, (int)timeElapsed);
      levelManager.SetCompletitionMoves(levelManager.currentLevel.index, moveCount);

      soundSource.clip = sfxSolve;
      soundSource.Play();

      if (OnPuzzleSolve != null) OnPuzzleSolve((int)timeElapsed, moveCount);

      StartCoroutine(CoroutineSolvedPuzzleStructureAnimation());
      StartCoroutine(CoroutineSolvedPuzzleCameraAnimation());

      foreach (Animator anim in animators)
      {
        if (anim.isInitialized)
          anim.SetBool("solved", true);
      }

      // Uses the same wrapping index as the level colour and weather tables.
      int levelSolvedMaterialIndex = Mathf.Abs((levelManager.currentLevel.index - 1) % levelSolvedMaterialTable.Length);
      foreach (Renderer ren in structure.gameObject.GetComponentsInChildren<Renderer>())
        ren.material = levelSolvedMaterialTable[levelSolvedMaterialIndex];

      Color startColor = Camera.main.backgroundColor;
      float fogDensity = RenderSettings.fogDensity;
      // Same stepping as the level-start fade: 0.01 plus the scaled frame time per pass, then the
      // final values are set after the loop.
      for (float t = 0; t < 1;)
      {
        RenderSettings.fogDensity = Mathf.Lerp(fogDensity, 0.05f, t);
        var color = Color.Lerp(startColor, Color.white, t += 0.01f);
        Camera.main.backgroundColor = color;
        RenderSettings.fogColor = color;
        Camera.main.transform.position += new Vector3(0, 0, -0.001f);
        yield return new WaitForSeconds(0.01f);

        t += Time.deltaTime * animationSpeed;
      }
      RenderSettings.fogDensity = 0.05f;
      Camera.main.backgroundColor = Color.white;
      RenderSettings.fogColor = Color.white;
    }

    /// <summary>
    /// Resets any player zoom and pan by easing back to the default view and the level's camera
    /// position.
    /// </summary>
    private IEnumerator CoroutineSolvedPuzzleCameraAnimation()
    {
      float cameraCurrentFov = Camera.main.fieldOfView;
      Vector3 cameraCurretPos = Camera.main.transform.position;
      for (float i = 0; i <= 1; i += Time.deltaTime * animationSpeed)
      {
        Camera.main.fieldOfView = Mathf.Lerp(cameraCurrentFov, cameraDefaultFov, i);
        Camera.main.transform.position = Vector3.Lerp(cameraCurretPos, levelManager.currentLevel.cameraPosition, i);
        yield return new WaitForSeconds(0.01f);
      }
      Camera.main.fieldOfView = cameraDefaultFov;
      Camera.main.transform.position = levelManager.currentLevel.cameraPosition;
    }

    /// <summary>
    /// Spins the structure 1 degree per step about the world origin's up axis for as long as solved
    /// stays true.
    /// </summary>
    private IEnumerator CoroutineSolvedPuzzleStructureAnimation()
    {
      while (solved)
      {
        structure.transform.RotateAround(Vector3.zero, Vector3.up, 1);
        yield return new WaitForSeconds(0.01f);
      }
    }
  }

  /// <summary>
  /// Converts raw mouse and touch state into one PuzzleInteraction per frame; the start point and
  /// the swiped flag carry over between frames.
  /// </summary>
  public class PuzzleInput
  {
    private Vector2 pieceInteractionPoint;
    private Vector3 structureInteractionPoint;
    private float pinchGestureSize;
    /// <summary>
    /// Set once a drag has been reported and cleared when a new touch begins, so one swipe gives
    /// one rotation.
    /// </summary>
    private bool alreadySwiped;
    private PuzzleInteraction interaction;

    public PuzzleInput()
    {
    }

    /// <summary>
    /// Every field is cleared first so nothing from the previous frame leaks through; fired is true
    /// when the first touch ends or the left mouse button is released.
    /// </summary>
    public PuzzleInteraction ReadInteraction()
    {
      interaction.dragMovement.x = 0;
      interaction.dragMovement.y = 0;
      interaction.dragMovement.z = 0;
      interaction.pieceDragged = null;
      interaction.pieceClicked = null;
      interaction.structureZ = 0;
      interaction.cameraFovChange = 0;
      interaction.cameraTranslate = Vector2.zero;
      interaction.fired = (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0);
      ReadTouchInput();

      // A drag is hit-tested from where the touch began, so the piece under the finger at the
      // start of the swipe is the one turned.
      if (interaction.dragMovement.x != 0 || interaction.dragMovement.y != 0 || interaction.dragMovement.z != 0)
      {
        alreadySwiped = true;
        Ray r = Camera.main.ScreenPointToRay(pieceInteractionPoint);
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, 1000)) interaction.pieceDragged = hit.collider.gameObject;
      }
      else if (interaction.fired)
      {
        // A touch is cast from where it began; a mouse click from the pointer.
        Ray r = Camera.main.ScreenPointToRay(Input.touchCount > 0 ? (Vector3)pieceInteractionPoint : Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, 1000)) interaction.pieceClicked = hit.collider.gameObject;
      }

      return interaction;
    }

    /// <summary>
    /// One finger gives swipes, two fingers give pinch zoom and pan; other touch counts change
    /// nothing.
    /// </summary>
    private PuzzleInteraction ReadTouchInput()
    {
      if (Input.touchCount == 1)
      {
        Touch t = Input.touches[0];
        if (t.phase == TouchPhase.Began)
        {
          alreadySwiped = false;
          pieceInteractionPoint = t.position;
        }
        else
        {
          // Both axes are divided by screen width, so a swipe counts once it moves more than a
          // tenth of the screen width either way.
          Vector3 dir = t.position - pieceInteractionPoint;
          dir.x = dir.x / Screen.width;
          dir.y = dir.y / Screen.width;
          if (t.phase == TouchPhase.Moved && !alreadySwiped)
          {
            // The x sign is reversed, so a swipe to the right yields -1.
            if (Mathf.Abs(dir.x) > 0.1) interaction.dragMovement.x = -Mathf.Sign(dir.x);
            if (Mathf.Abs(dir.y) > 0.1) interaction.dragMovement.y = Mathf.Sign(dir.y);
            // Only the larger axis is kept, so a diagonal swipe becomes one rotation.
            if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y)) interaction.dragMovement.y = 0;
            else interaction.dragMovement.x = 0;
          }
        }
      }
      else if (Input.touchCount == 2)
      {
        Touch t0 = Input.touches[0];
        Touch t1 = Input.touches[1];

        // Previous finger positions are rebuilt from this frame's deltas, so no state is kept
        // between frames for the pinch.
        Vector2 t0_prevPos = t0.position - t0.deltaPosition;
        Vector2 t1_prevPos = t1.position - t1.deltaPosition;

        float prevPosDist = (t0_prevPos - t1_prevPos).magnitude;
        float currentPosDist = (t0.position - t1.position).magnitude;

        Vector2 prev_posMid = t0_prevPos + (t1_prevPos - t0_prevPos) / 2;
        Vector2 cur_posMid = t0.position + (t1.position - t0.position) / 2;

        // Pan is the midpoint's motion reversed, and the FOV change is positive when the fingers
        // move together, which widens the view.
        interaction.cameraTranslate = prev_posMid - cur_posMid;
        interaction.cameraFovChange = prevPosDist - currentPosDist;
      }
      return interaction;
    }
  }
}
