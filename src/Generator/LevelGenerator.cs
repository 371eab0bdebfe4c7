/*
 * Builds a random but repeatable puzzle level, seeded by the level number, by growing a network of
 * connected pieces on an integer grid and then instantiating them under a PuzzleStructure.
 * Generate runs a depth-first loop over a stack of Iterations. For the top piece, FillConnections
 * finds each open connection and asks GenerateConformPiece for a shape and rotation that points
 * back and keeps every connection inside the x, y and z ranges. Pieces live in _pieceTable, keyed
 * by a hash of their rounded position, and KillPiece both marks a piece Discarded and removes it
 * so the loop can drop it. Once the layout closes, pieces not hemmed in on both x and z get a
 * random rotation and the first material, and the level is centred.
 */
using Ixritra.Controller;
using System;
using System.Collections;
using UnityEngine;

namespace Ixritra.Generator
{

    public class LevelGenerator
    {

        /// <summary>
        /// Prefab for each piece name, loaded from Resources in Generate before any piece is built;
        /// GeneratePiece looks its prefab up here.
        /// </summary>
        Hashtable _prefabs;

        /// <summary>
        /// Live pieces of the current layout, keyed by a hash of their rounded position. There is
        /// one piece per grid cell, since Hashtable.Add in GeneratePiece throws on a taken key.
        /// </summary>
        Hashtable _pieceTable;

        PuzzleStructure _structure;

        /// <summary>
        /// Stack of Iterations still to expand. A piece stays on it until it yields no new pieces
        /// or is discarded, so the walk is depth-first.
        /// </summary>
        Stack _iterations;

        private struct Iteration
        {
            public PieceGenerationData piece;

            public Iteration(PieceGenerationData piece)
            {
                this.piece = piece;
            }
        }

        /// <summary>
        /// Counter that makes each generated piece name unique. It is never reset, so names keep
        /// counting across Generate calls on the same instance.
        /// </summary>
        int id;

        /// <summary>
        /// Order in which shapes are tried. ShufflePieces rewrites it in place before each choice,
        /// so index 0 is the shape drawn first, not a fixed one.
        /// </summary>
        string[] _pieceNames =
        {
            "PieceCurve",
            "PieceI",
            "PieceT",
            "PieceO",
            "PieceXYZ",
            "PieceCross",
            "PieceTZ",
            "PieceCrossZ",
            "PieceAll"
        };

        /// <summary>
        /// The 24 Euler rotations tried for a piece. ShuffleRotations reorders this array in place,
        /// and the new order carries over between calls.
        /// </summary>
        Vector3[] _pieceRotations =
        {
            new Vector3(270, 0, 0),
            new Vector3(270, 0, 90),
            new Vector3(270, 0, 180),
            new Vector3(270, 0, 270),
            new Vector3(90, 0, 0),
            new Vector3(90, 0, 90),
            new Vector3(90, 0, 180),
            new Vector3(90, 0, 270),
            new Vector3(0, 90, 0),
            new Vector3(0, 90, 90),
            new Vector3(0, 90, 180),
            new Vector3(0, 90, 270),
            new Vector3(0, 270, 0),
            new Vector3(0, 270, 90),
            new Vector3(0, 270, 180),
            new Vector3(0, 270, 270),
            new Vector3(0, 180, 0),
            new Vector3(0, 180, 90),
            new Vector3(0, 180, 180),
            new Vector3(0, 180, 270),
            new Vector3(0, 0, 0),
            new Vector3(0, 0, 90),
            new Vector3(0, 0, 180),
            new Vector3(0, 0, 270)
        };

        /// <summary>
        /// Grid bounds that every connection of a placed piece must stay within. Generate
        /// overwrites the minimums and the x and y maximums for each level.
        /// </summary>
        Range _zRange = new Range(-1, 1);

        Range _xRange = new Range(-1, 1);

        Range _yRange = new Range(-2, 2);

        public LevelGenerator()
        {

        }

        public LevelInfo Generate(int level, PuzzleStructure structure, Material[] levelMaterialTable)
        {
            _structure = structure;

            // Seeding with the level number makes every Random call below repeat the same
            // sequence, so a level gives the same layout as long as the arrays this class shuffles
            // start in the same order.
            UnityEngine.Random.InitState(level);

            _iterations = new Stack();
            _pieceTable = new Hashtable();

            // The integer overload of Random.Range excludes its max, so these calls give x from -2
            // to 1, y from -2 to 1 and a z minimum of -1, while z max keeps its initial value.
            _xRange.min = UnityEngine.Random.Range(-2, -1);
            _xRange.max = UnityEngine.Random.Range(1, 2);
            _yRange.min = UnityEngine.Random.Range(-2, -1);
            _yRange.max = UnityEngine.Random.Range(1, 2);
            _zRange.min = UnityEngine.Random.Range(-1, 0);

            // Prefabs are reloaded on every call, keyed by the same names that GeneratePiece
            // receives.
            _prefabs = new Hashtable();
            for (int i = 0; i < _pieceNames.Length; i++)
            {
                _prefabs.Add(_pieceNames[i], UnityEngine.Resources.Load<GameObject>("Pieces/" + _pieceNames[i]));
            }

            LevelInfo levelInfo = new LevelInfo();
            levelInfo.index = level;
            // Starts at z 10 so that the first placed piece with a lower rounded z replaces it in
            // the finally block.
            levelInfo.initialFocusedPosition = new Vector3(0, 0, 10);

            int iteracoes = 0;
            try
            {
                // Each pass does one step: start a layout, drop a discarded piece, or expand the
                // top piece. The cap of 3000 steps bounds layouts that never close.
                while (iteracoes++ < 3000)
                {
                    // The stack is empty here only on the first pass, because the check further
                    // down breaks as soon as the stack empties.
                    if (_iterations.Count == 0)
                    {
                        // Reshuffles with the first weight set of ShufflePieces; the first name
                        // drawn becomes the seed piece at the origin, with a random rotation.
                        ShufflePieces(true);
                        PieceGenerationData data = GeneratePiece(_pieceNames[0], Vector3.zero);
                        data.Rotation = Quaternion.Euler(_pieceRotations[UnityEngine.Random.Range(0, _pieceRotations.Length)]);
                        _iterations.Push(new Iteration(data));
                    }
                    else
                    {
                        // Peek rather than Pop: the piece stays on the stack while it adds
                        // children and is revisited after they are done. It is popped only when
                        // FillConnections adds nothing new.
                        Iteration lastIteration = (Iteration)_iterations.Peek();

                        // A piece killed by a neighbour's replacement may still be on the stack;
                        // it is dropped here without being expanded.
                        if (lastIteration.piece.Discarded) {
                            _iterations.Pop();
                        } else
                        {
                            // Null comes back only for a null piece; an empty array means every
                            // connection already leads to an occupied cell.
                            Iteration[] newIterations = FillConnections(lastIteration.piece);
                            if (newIterations != null)
                            {
                                bool atLestOne = false;
                                foreach (Iteration i in newIterations)
                                {
                                    if (i.piece != null)
                                    {
                                        atLestOne = true;
                                        _iterations.Push(i);
                                    }
                                }
                                // If no child was pushed, the piece is done and leaves the stack;
                                // otherwise its children are expanded first.
                                if (!atLestOne)
                                {
                                    _iterations.Pop();
                                }

                            }
                        }

                        if (_iterations.Count == 0)
                        {
                            break;
                        }
                    }
                }

                // The loop leaves with iteracoes at 3001 only when the cap ran out; a layout that
                // closed on the last step breaks at 3000. After the cap, the table is cleared and
                // level 1 is generated instead, so the finally block below adds no piece from this
                // attempt.
                if (iteracoes > 3000) {
                    Debug.LogError("Could not generate level");
                    _pieceTable.Clear();
                    return new LevelGenerator().Generate(1, structure, levelMaterialTable);
                }


            } finally
            {
                /* DUMP */
                GameObject go;
                // Each surviving piece becomes a child of the structure at its grid position and
                // generated rotation; the rotation may be replaced below.
                foreach (PieceGenerationData p in _pieceTable.Values)
                {
                    go = GameObject.Instantiate(p.Prefab);
                    go.transform.SetParent(_structure.transform);
                    go.transform.localPosition = p.Position;
                    go.transform.localRotation = p.Rotation;
                    go.name = p.Name;

                    // A piece counts as surrounded on an axis when pieces lie on both sides of it
                    // along that axis in the same row, within the grid range. For example, pieces
                    // at x -2 and x 1 around one at x 0 set surroundedOnX.
                    bool surroundedOnX = false;
                    bool surroundedOnZ = false;
                    Vector3 neighbour = new Vector3(p.Position.x, p.Position.y, p.Position.z);

                    for (neighbour.x = _xRange.min; Mathf.Round(neighbour.x) < Mathf.Round(p.Position.x); neighbour.x++)
                    {
                        if (_pieceTable.ContainsKey(hash(neighbour)))
                        {
                            // possui uma peça ao lado esquerdo. o código de baixo dá uma volta ao redor da peça.
                            for (neighbour.x = _xRange.max; Mathf.Round(neighbour.x) > Mathf.Round(p.Position.x); neighbour.x--)
                            {
                                if (_pieceTable.ContainsKey(hash(neighbour)))
                                {
                                    surroundedOnX = true;
                                }
                            }
                        }
                    }


                    neighbour = new Vector3(p.Position.x, p.Position.y, p.Position.z);

                    // Same test along z: pieces both in front of and behind it.
                    for (neighbour.z = _zRange.min; Mathf.Round(neighbour.z) < Mathf.Round(p.Position.z); neighbour.z++)
                    {
                        if (_pieceTable.ContainsKey(hash(neighbour)))
                        {
                            for (neighbour.z = _zRange.max; Mathf.Round(neighbour.z) > Mathf.Round(p.Position.z); neighbour.z--)
                            {
                                if (_pieceTable.ContainsKey(hash(neighbour)))
                                {
                                    surroundedOnZ = true;
                                }
                            }
                        }
                    }

                    // Pieces hemmed in on both x and z get the second material and keep their
                    // generated rotation; all others get the first material and a random rotation
                    // from the table.
                    if (surroundedOnX && surroundedOnZ)
                    {
                        go.GetComponent<Renderer>().material = levelMaterialTable[1];

                    } else
                    {
                        // Calcula a posição focada através do posicionamento das peças que estão mais próximas da camera 
                        // (Neste caso possuem Z mais próximos de ZERO)
                        if (
                            Mathf.RoundToInt(levelInfo.initialFocusedPosition.z) > Mathf.RoundToInt(go.transform.localPosition.z)
                            ) {
                            // Ties keep the earlier piece, since only a strictly lower rounded z
                            // replaces the focus point.
                            levelInfo.initialFocusedPosition = go.transform.localPosition;
                        }

                        go.GetComponent<Renderer>().material = levelMaterialTable[0];
                        go.transform.localRotation = Quaternion.Euler(_pieceRotations[UnityEngine.Random.Range(0, _pieceRotations.Length)]);
                    }

                }


                // Calcula as dimensões
                Vector3 max = Vector3.zero;
                // min and max start at zero, so the bounds always include the origin.
                Vector3 min = Vector3.zero;
                foreach (PieceGenerationData p in _pieceTable.Values)
                {
                    min.x = Mathf.Min(Mathf.Round(p.Position.x), min.x);
                    min.y = Mathf.Min(Mathf.Round(p.Position.y), min.y);
                    min.z = Mathf.Min(Mathf.Round(p.Position.z), min.z);
                    max.x = Mathf.Max(Mathf.Round(p.Position.x), max.x);
                    max.y = Mathf.Max(Mathf.Round(p.Position.y), max.y);
                    max.z = Mathf.Max(Mathf.Round(p.Position.z), max.z);
                }

                // Counts cells inclusively: x from -2 to 1 gives 1 - (-2) + 1 = 4.
                Vector3 levelSize = max - min + new Vector3(1, 1, 1);

                // Centralizar
                if (Mathf.RoundToInt(max.x + min.x) != 0) {
                    // Shifts all children and the focus point so the x extent is centred on zero.
                    // For example, x from -2 to 1 gives an offset of (1 + -2) * -0.5 = 0.5, which
                    // moves the pieces to -1.5..1.5.
                    float offset = (max.x + min.x) * -.5f;
                    levelInfo.initialFocusedPosition += new Vector3(offset,0,0);

                    // Only the children are moved, not the _pieceTable entries; IndexPieces below
                    // reads these shifted local positions.
                    for (int c = 0; c < _structure.transform.childCount; c++) {
                        _structure.transform.GetChild(c).transform.localPosition = _structure.transform.GetChild(c).transform.localPosition + new Vector3(offset, 0, 0);
                    }
                }

                // Centralizar
                if (Mathf.RoundToInt(max.y + min.y) != 0)
                {
                    float offset = (max.y + min.y) * -.5f;
                    levelInfo.initialFocusedPosition += new Vector3(0, offset, 0);

                    for (int c = 0; c < _structure.transform.childCount; c++)
                    {
                        _structure.transform.GetChild(c).transform.localPosition = _structure.transform.GetChild(c).transform.localPosition + new Vector3(0, offset, 0);
                    }
                }

                // The camera backs off with the x width: a width of 4 puts it at z -7.
                levelInfo.cameraPosition = new Vector3(0, .5f, -3 - levelSize.x);

                // Must follow the centring, since the structure's index is keyed on the final
                // local positions.
                structure.IndexPieces();

                Debug.Log("Generate level with " + iteracoes + " iteractions");
            }

            // An exception from the loop skips this return, but the finally block has already
            // built whatever pieces were in the table.
            return levelInfo;
        }

        /// <summary>
        /// Expands one piece. For each rotated connection, it either creates a fitting piece in the
        /// empty target cell or, when the occupant does not connect back, replaces that occupant
        /// with one matching every neighbour that points into the cell. Only pieces created in
        /// empty cells are returned for the stack; replacements go into _pieceTable alone.
        /// </summary>
        private Iteration[] FillConnections(PieceGenerationData pieceToFill)
        {
            if (pieceToFill == null)
            {
                return null;
            }

            ArrayList piecesGenerated = new ArrayList();

            Vector3[] connections = pieceToFill.PieceInfo.GetConnections();

            for (int i = 0; i < connections.Length; i++)
            {
                // Rotating the local connection gives the grid step; for example, (1,0,0) turned
                // 90 degrees about z becomes about (0,1,0).
                Vector3 connectionDirection = pieceToFill.Rotation * connections[i];

                Vector3 nextPiecePosition = pieceToFill.Position + connectionDirection;

                if (!_pieceTable.ContainsKey(hash(nextPiecePosition)))
                {
                    // The direction is passed as the one required connection; GenerateConformPiece
                    // negates it so the new piece points back at pieceToFill.
                    PieceGenerationData nextPiece = GenerateConformPiece(nextPiecePosition, false, connectionDirection);
                    piecesGenerated.Add(new Iteration(nextPiece));
                } else
                {
                    PieceGenerationData currentPiece = (PieceGenerationData)_pieceTable[hash(nextPiecePosition)];

                    // Checks the occupant for a connection in the reverse direction, back toward
                    // pieceToFill.
                    bool hasConnection = currentPiece.hasConnection(connectionDirection * -1);

                    if (!hasConnection)
                    {
                        // Collects every neighbour that points into the occupied cell, pieceToFill
                        // included, stored as the step from that neighbour to the cell.
                        Vector3[] neighbours = FindNeighbours(currentPiece.Position);

                        ArrayList neighbourConnections = new ArrayList();
                        for (int j = 0; j < neighbours.Length; j++)
                        {
                            PieceGenerationData piece = (PieceGenerationData)_pieceTable[hash(neighbours[j])];
                            if (piece.hasConnection((piece.Position - currentPiece.Position) * -1))
                            {
                                neighbourConnections.Add(currentPiece.Position - neighbours[j]);
                            }
                        }

                        // The old piece is removed first so that GeneratePiece can take its cell;
                        // if it is still on the stack, its Discarded flag makes the main loop drop
                        // it.
                        KillPiece(currentPiece);

                        // Requiring exactly as many connections as incoming neighbours, each
                        // matched, means every connection of the replacement leads to a neighbour
                        // that points back.
                        PieceGenerationData generateConformPiece = GenerateConformPiece(nextPiecePosition, true, (Vector3[])neighbourConnections.ToArray(typeof(Vector3)));

                        if (generateConformPiece == null)
                        {
                            throw new UnityException("Susbstitute piece not found to fit at " + currentPiece.Position);
                        }
                    }

                }
            }

            return (Iteration[])piecesGenerated.ToArray(typeof(Iteration));
        }

        /// <summary>
        /// Returns the occupied cells among the six axis neighbours of a position, in the order -x,
        /// +x, -y, +y, -z, +z.
        /// </summary>
        Vector3[] FindNeighbours(Vector3 position)
        {
            ArrayList neighbours = new ArrayList();

            Vector3[] vectors = {
                position + new Vector3(-1, 0, 0),
                position + new Vector3(1, 0, 0),
                position + new Vector3(0, -1, 0),
                position + new Vector3(0, 1, 0),
                position + new Vector3(0, 0, -1),
                position + new Vector3(0, 0, 1)
            };

            foreach (Vector3 p in vectors)
            {
                if (_pieceTable.ContainsKey(hash(p)))
                {
                    neighbours.Add(p);
                }
            }

            return (Vector3[])neighbours.ToArray(typeof(Vector3));
        }

        /// <summary>
        /// Tries shapes in freshly shuffled order and rotations in shuffled order, and returns the
        /// first piece that connects toward each given direction reversed and keeps all its
        /// connections inside the grid ranges. The returned piece is already in _pieceTable, and
        /// rejected attempts are killed. If nothing fits, it throws, which ends Generate.
        /// </summary>
        PieceGenerationData GenerateConformPiece(Vector3 position, bool restrictConnections, params Vector3[] connectedToDirections)
        {
            ShufflePieces(false);
            ShuffleRotations();
            for (int currentPieceIteration = 0; currentPieceIteration < _pieceNames.Length; currentPieceIteration++)
            {
                PieceGenerationData piece = GeneratePiece(_pieceNames[currentPieceIteration], position);
                // With restrictConnections, only shapes whose connection count equals the number
                // of required directions are tried.
                if (restrictConnections && piece.PieceInfo.GetConnections().Length != connectedToDirections.Length)
                {
                    KillPiece(piece);
                    continue;
                }
                for (int currentRotationIteration = 0; currentRotationIteration < _pieceRotations.Length; currentRotationIteration++)
                {
                    piece.Rotation = Quaternion.Euler(_pieceRotations[currentRotationIteration]);
                    bool hasConformConnection = true;
                    // The loop stops at the first required direction that the current rotation
                    // lacks.
                    for (int currentConnectionDirectionIteration = 0; currentConnectionDirectionIteration < connectedToDirections.Length && hasConformConnection; currentConnectionDirectionIteration++)
                    {
                        Vector3 currentConnectionDirection = connectedToDirections[currentConnectionDirectionIteration] * -1;

                        if (piece.hasConnection(currentConnectionDirection))
                        {

                            /* Nao pode haver buraco! */
                            foreach (Vector3 connection in piece.PieceInfo.GetConnections())
                            {

                                Vector3 possibleConnection = piece.Rotation * connection;

                                Vector3 possiblePosition = piece.Position + possibleConnection;

                                if (
                                    !_zRange.Contains(possiblePosition.z)
                                    || !_xRange.Contains(possiblePosition.x)
                                    || !_yRange.Contains(possiblePosition.y)
                                    )
                                {
                                    hasConformConnection = false;
                                    break;
                                }
                            }


                        } else
                        {
                            hasConformConnection = false;
                        }
                    }
                    if (hasConformConnection)
                    {
                        return piece;
                    }
                }
                // No rotation fits, so this attempt is removed from the table before the next
                // shape is tried.
                KillPiece(piece);
            }
            throw new UnityException("Could not generate conform piece");
        }

        /// <summary>
        /// Does not touch the stack; the main loop drops discarded pieces when it next peeks them.
        /// </summary>
        public void KillPiece(PieceGenerationData piece)
        {
            piece.Discarded = true;
            _pieceTable.Remove(hash(piece.Position));
        }

        PieceGenerationData GeneratePiece(string name, Vector3 position)
        {
            // The cast needs name to be a key loaded into _prefabs in Generate.
            PieceGenerationData pieceData = new PieceGenerationData((GameObject)_prefabs[name]);
            pieceData.Name = name + "#" + id++;
            pieceData.Position = position;
            // Hashtable.Add throws on a duplicate key, so this logs which piece already holds the
            // cell before that happens.
            if (_pieceTable.ContainsKey(hash(pieceData.Position)))
            {
                Debug.Log("OPS: " + ((PieceGenerationData)_pieceTable[hash(pieceData.Position)]).Name + " " + pieceData.Position);
            }
            _pieceTable.Add(hash(pieceData.Position), pieceData);
            return pieceData;
        }

        /// <summary>
        /// Packs rounded coordinates into one key as y*1000000 + x*1000 + z; for example, (1, 2,
        /// -1) gives 2000000 + 1000 - 1 = 2000999.
        /// </summary>
        static int hash(Vector3 vector)
        {
            int x = Mathf.RoundToInt(vector.x);
            int y = Mathf.RoundToInt(vector.y);
            int z = Mathf.RoundToInt(vector.z);
            return x * 1000 + z + y * 1000000;
        }

        /// <summary>
        /// Swaps each position with a random position anywhere in the array, in place.
        /// </summary>
        void Shuffle<T>(T[] v)
        {
            for (int indexAtual = 0; indexAtual < v.Length; indexAtual++)
            {
                T elementoTemp = v[indexAtual];
                int indexAleatorio = UnityEngine.Random.Range(0, v.Length);
                v[indexAtual] = v[indexAleatorio];
                v[indexAleatorio] = elementoTemp;
            }
        }

        /// <summary>
        /// Reorders _pieceNames by weighted draws without replacement. Each draw picks a name with
        /// Choose, then removes it and its weight so the remaining names fill the next slots. The
        /// two weight sets differ only in their first four weights.
        /// </summary>
        public void ShufflePieces(bool preferMoreConnections)
        {
            // Uses its own fixed list, so the result does not depend on the previous order of
            // _pieceNames; the loop needs this list to hold as many names as _pieceNames.
            ArrayList nameTable = new ArrayList(new[] { "PieceCurve", "PieceI", "PieceT", "PieceO", "PieceXYZ", "PieceCross", "PieceTZ", "PieceCrossZ", "PieceAll" });
            ArrayList probs;
            if (preferMoreConnections)
            {
                probs = new ArrayList(new[] { 0.258f, .258f, .258f, .001f, 0.175f, 0.04997f, 0.00001f, 0.00001f, 0.00001f });
            }
            else
            {
                probs = new ArrayList(new[] { .2f, .2f, .2f, .175f, 0.175f, 0.04997f, 0.00001f, 0.00001f, 0.00001f });
            }
            for (int i = 0; i < _pieceNames.Length; i++)
            {
                int index = Choose(probs);
                _pieceNames[i] = (string)nameTable[index];
                probs.RemoveAt(index);
                nameTable.RemoveAt(index);
            }
        }

        private void ShuffleRotations()
        {
            Shuffle(_pieceRotations);
        }

        /// <summary>
        /// Returns an index with probability proportional to its weight. For example, with weights
        /// .2, .2, .2 and so on, a point of 0.45 passes index 0 (0.25 left) and index 1 (0.05
        /// left), then stops at index 2.
        /// </summary>
        private int Choose(IList probs)
        {
            float total = 0f;

            foreach (float elem in probs)
            {
                total += elem;
            }

            float randomPoint = UnityEngine.Random.value * total;

            for (int i = 0; i < probs.Count; ++i)
            {
                if (randomPoint < (float)probs[i])
                    return i;
                else
                    randomPoint -= (float)probs[i];
            }
            // Reached only when float rounding leaves the point at or past the last weight.
            return probs.Count - 1;
        }
    }

    /// <summary>
    /// Record of one piece during generation: its prefab, the PieceInfo holding its connection
    /// list, and the name, position and rotation chosen for it.
    /// </summary>
    public class PieceGenerationData
    {

        public readonly GameObject Prefab;
        public readonly PieceInfo PieceInfo;

        public PieceGenerationData(GameObject prefab)
        {
            Prefab = prefab;
            PieceInfo = Prefab.GetComponent<PieceInfo>();
        }

        public string Name
        {
            get;
            set;
        }

        public Quaternion Rotation
        {
            get;
            set;
        }

        public Vector3 Position
        {
            get;
            set;
        }

        public bool Discarded
        {
            get;
            set;
        }

        /// <summary>
        /// Rotates each local connection and compares it with Vector3 ==, which Unity treats as
        /// approximate equality, so small float errors from the rotation still match.
        /// </summary>
        public bool hasConnection(Vector3 direction)
        {
            Vector3[] originalConnections = PieceInfo.GetConnections();
            for (int j = 0; j < originalConnections.Length; j++)
            {
                Vector3 rotatedConnection = Rotation * originalConnections[j];
                if (direction == rotatedConnection)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
