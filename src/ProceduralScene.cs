/*
 * Builds a levelSize by levelSize floor at start, picking a random tile prefab for each cell.
 */
using UnityEngine;

public class ProceduralScene : MonoBehaviour
{
    public GameObject[] grids;
    public int levelSize;
    public float gridSize = 10;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < levelSize; i++)
        {
            for (int j = 0; j < levelSize; j++)
            {
                // Tiles sit 2 * gridSize apart: with gridSize 10, cell i=1, j=2 lands at x=40,
                // z=20.
                Instantiate(grids[Random.Range(0, grids.Length)], new Vector3(j * 2 * gridSize, 0, i * 2 * gridSize), Quaternion.identity);
            }
        }
    }
}
