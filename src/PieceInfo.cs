using System;
using UnityEngine;

namespace Ixritra
{
    // 0-> left 1->right 2->bottom 3->up 4->z-left 5->z-right
    public class PieceInfo : MonoBehaviour
    {

        /// <summary>
        /// Vetor para mostrar por onde essa peça pode se conectar a outras
        /// </summary>
        [SerializeField]
        private Vector3[] connections;

        /// <summary>
        /// Estrutura onde está a peça
        /// </summary>
        private PuzzleStructure structure;

        void Start()
        {

        }

        /// <summary>
        /// Verifica se todas as conexões de saída dessa peça estão conectadas
        /// </summary>
        /// <returns>Verdadeiro se todas as conexões estão conectadas, falso caso contrário.</returns>
        public Boolean FullyConnected()
        {
            for (int i = 0; i < connections.Length; i++)
            {
                if (!isConnected(i))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Localiza a peça conectada a esta através do terminal connectedTo.
        /// </summary>
        /// <returns>A peça localizada no terminal conectado.</returns>
        /// <param name="i">Terminal de conexão entre 0 e getNumberConnections()-1</param>
        public PieceInfo GetConnectedPiece(int i)
        {
            // Uses the live transform, so results follow the player's current rotation of the
            // piece.
            Vector3 connectedTo = (transform.localRotation) * connections[i];
            Vector3 posicaoEsperada = transform.localPosition + connectedTo;
            if (structure == null)
            {
                structure = GetComponentInParent<PuzzleStructure>();
            }
            // Lookups depend on IndexPieces having run after the pieces were last placed.
            PieceInfo piece = structure.GetPiece(posicaoEsperada);
            if (piece != null)
            {
                Vector3 connectedToInverted = connectedTo * -1;
                // A neighbour counts only if it has a connection facing back, so both sides must
                // agree.
                if (!piece.hasConnection(connectedToInverted))
                {
                    return null;
                }
            }
            else
            {
                // null peace
                return null;
            }
            return piece;
        }

        /// <summary>
        /// Verifica se um terminal está conectado
        /// </summary>
        /// <param name="i">Indice do terminal (0 até getNumberConnections()-1)</param>
        /// <returns>Verdadeiro se conectado, falso caso contrário</returns>
        public Boolean isConnected(int i)
        {
            return GetConnectedPiece(i) != null;
        }

        /// <summary>
        /// Verifica se esta peça contém um terminal de conexão apontando para um direction
        /// </summary>
        /// <returns>Verdadeiro se existe, caso contrário falso</returns>
        /// <param name="direction">Vector de direção</param>
        public Boolean hasConnection(Vector3 direction)
        {
            // Vector3 == tolerates small float errors from quaternion rotation.
            for (int i = 0; i < connections.Length; i++)
            {
                Vector3 o = (transform.localRotation) * connections[i];
                if (direction == o)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Retorna as conexões dessa peça
        /// </summary>
        /// <returns>A conexões da peça</returns>
        public Vector3[] GetConnections()
        {
            return connections;
        }

        /// <summary>
        /// Retorna as peças conectados nas conexões dessa peça. Caso não tenha conectada, retorna null no indice.
        /// </summary>
        /// <returns>Retorna as peças conectados nas conexões dessa peça, podem haver nulos.</returns>
        public PieceInfo[] GetConnectedPieces()
        {
            PieceInfo[] cs = new PieceInfo[connections.Length];
            for (int i = 0; i < connections.Length; i++)
            {
                cs[i] = GetConnectedPiece(i);
            }
            return cs;
        }
    }
}
