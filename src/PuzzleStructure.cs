using System.Collections;
using UnityEngine;

namespace Ixritra
{
    public class PuzzleStructure : MonoBehaviour
    {
        /// <summary>
        /// Tabela cuja chave é a posição da peça, e o valor é o objeto representando a peça
        /// </summary>
        private Hashtable pieces = new Hashtable();

        void Start()
        {

        }

        /// <summary>
        /// Localiza uma peça de acordo com a localização. Vide método hash(Vector3) 
        /// </summary>
        /// <returns>Null se não existe a peça, ou o PieceInfo da peça</returns>
        /// <param name="location">A posição da peça.</param>
        public PieceInfo GetPiece(Vector3 location)
        {
            GameObject go = (GameObject)pieces[hash(location)];
            if (go != null)
            {
                return go.GetComponent<PieceInfo>();
            }
            return null;
        }

        /// <summary>
        /// Estrutura os pieces na tabela de pieces. Utilize essa funcção antes de solicitar GetPiece
        /// </summary>
        public void IndexPieces()
        {
            pieces.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject go = transform.GetChild(i).gameObject;
                // Add throws if two children round to the same cell.
                pieces.Add(hash(go.transform.localPosition), go);
            }
        }

        /// <summary>
        /// Verifica se todas as peças estão duplamente conectadas
        /// </summary>
        /// <returns><c>true</c>, if connected was fullyed, <c>false</c> otherwise.</returns>
        public bool FullyConnected()
        {
            // Empty before IndexPieces has run, in which case this returns true.
            foreach (GameObject go in pieces.Values)
            {
                if (!go.GetComponent<PieceInfo>().FullyConnected())
                {
                    return false;
                }
            }
            return true;
        }

        private static int hash(Vector3 vector)
        {
            // Scales by 10 so half-unit positions left by centring stay distinct; 0.5 becomes 5.
            // Keys stay distinct only while |x| and |z| stay below 50 units.
            int x = Mathf.RoundToInt(vector.x * 10);
            int y = Mathf.RoundToInt(vector.y * 10);
            int z = Mathf.RoundToInt(vector.z * 10);
            return x * 1000 + z + y * 1000000;
        }
    }
}
