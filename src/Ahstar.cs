/*
 * Builds a grid of nodes over part of a ground tilemap, classifying each cell by the tiles in,
 * above and below it, and searches that grid for routes between world positions. GenerateWorld
 * fills the nodes array that FindPath and OnDrawGizmos read, and it runs on Start and whenever
 * inspector values change. FindPath also stores its latest result in the path field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Node
{
    public Vector2Int position;
    public bool walkable;
    public bool flyable;
    public Node parent;
}

public class Ahstar : MonoBehaviour
{
    public static Ahstar Instance;
    
    private Node[,] nodes;
    private List<Vector2> path = new List<Vector2>();

    public Vector2 worldOffset;
    public Vector2Int worldSize;

    public LayerMask walkableLayer;
    public Tilemap groundTilemap;

    private void Awake()
    {
        Instance = this;
    }

    private void OnValidate()
    {
        GenerateWorld();
    }

    private void Start()
    {
        GenerateWorld();
    }

    private void GenerateWorld()
    {
        nodes = new Node[worldSize.x, worldSize.y];

        for (int x = 0; x < worldSize.x; x++)
        {
            for (int y = 0; y < worldSize.y; y++)
            {
                // At y = 0 this checks the tile just below the grid, which still counts as ground
                // for the bottom row.
                bool up = HasTileAtWorld(x, y + 1);
                bool current = HasTileAtWorld(x, y);
                bool down = HasTileAtWorld(x, y - 1);

                // A cell is walkable only when it and the cell above are empty and a tile lies
                // below it. It is flyable when all three are empty, so the two flags never both
                // hold.
                nodes[x, y] = new Node
                {
                    position = new Vector2Int(x, y),
                    flyable = !up && !current && !down,
                    walkable = !up && !current && down,
                };
            }
        }

        path = FindPath(new Vector2(5.5f, 0.5f), new Vector2(-0.5f, -0.5f));
    }

    /// <summary>
    /// Grid coordinates go to world space first and then to a tilemap cell, so grid cells need not
    /// line up with tilemap cells.
    /// </summary>
    private bool HasTileAtWorld(int x, int y)
    {
        Vector3 worldPos = GetWorldPosition(x, y);
        Vector3Int cellPos = groundTilemap.WorldToCell(worldPos);
        return groundTilemap.HasTile(cellPos);
    }

    /// <summary>
    /// Breadth-first search with eight equal-cost moves, so the route has the fewest steps. It
    /// returns world positions from start to target inclusive. It returns null when either end is
    /// outside the grid, the target is not walkable, or no route connects them. The start itself
    /// need not be walkable.
    /// </summary>
    public List<Vector2> FindPath(Vector2 start, Vector2 target)
    {
        Vector2Int startPos = GetNodePosition(start);
        Vector2Int targetPos = GetNodePosition(target);

        if (!IsInside(startPos) || !IsInside(targetPos))
        {
            return null;
        }

        Node startNode = nodes[startPos.x, startPos.y];
        Node targetNode = nodes[targetPos.x, targetPos.y];

        if (!targetNode.walkable)
        {
            return null;
        }

        Queue<Node> openSet = new Queue<Node>();
        // Nodes are marked when enqueued, so each is queued at most once and its parent is set by
        // the first node to reach it.
        HashSet<Node> visited = new HashSet<Node>();

        openSet.Enqueue(startNode);
        visited.Add(startNode);
        startNode.parent = null;

        // Diagonal steps do not check the two side cells they pass between.
        Vector2Int[] directions = new Vector2Int[]
        {
            new Vector2Int(-1, 1), new Vector2Int(0, 1), new Vector2Int(1, 1),
            new Vector2Int(-1, 0),                       new Vector2Int(1, 0),
            new Vector2Int(-1, -1), new Vector2Int(0, -1), new Vector2Int(1, -1)
        };

        while (openSet.Count > 0)
        {
            Node current = openSet.Dequeue();

            if (current == targetNode)
            {
                path = RetracePath(targetNode);
                return path;
            }

            foreach (Vector2Int dir in directions)
            {
                int checkX = current.position.x + dir.x;
                int checkY = current.position.y + dir.y;

                if (!IsInside(checkX, checkY)) continue;

                Node neighbour = nodes[checkX, checkY];
                if (!neighbour.walkable || visited.Contains(neighbour)) continue;

                neighbour.parent = current;
                openSet.Enqueue(neighbour);
                visited.Add(neighbour);
            }
        }

        path = null;
        return null;
    }

    /// <summary>
    /// Follows parent links from the target back to the start node, whose parent was set to null,
    /// then reverses the list so it runs from start to target.
    /// </summary>
    private List<Vector2> RetracePath(Node end)
    {
        path = new List<Vector2>();
        Node currentNode = end;

        while (currentNode != null)
        {
            path.Add(GetWorldPosition(currentNode.position));
            currentNode = currentNode.parent;
        }

        path.Reverse();
        return path;
    }

    private void OnDrawGizmos()
    {
        for (int x = 0; x < worldSize.x; x++)
        {
            for (int y = 0; y < worldSize.y; y++)
            {
                Node node = nodes[x, y];

                Gizmos.color = node.walkable ? Color.green : (node.flyable ? Color.orangeRed : Color.red);
                Gizmos.DrawCube(GetWorldPosition(x, y), new Vector2(0.1f, 0.1f));
            }
        }
    }

    private Vector2 GetWorldPosition(Vector2Int p) => GetWorldPosition(p.x, p.y);
    /// <summary>
    /// With worldSize.x = 10, halfX is 4.5, so index 0 maps to -4.5 and index 9 to 4.5 before the
    /// offset, which centres the grid on worldOffset.
    /// </summary>
    private Vector2 GetWorldPosition(int x, int y)
    {
        float halfX = (worldSize.x - 1) * 0.5f;
        float halfY = (worldSize.y - 1) * 0.5f;

        return new Vector2(
            x - halfX + worldOffset.x,
            y - halfY + worldOffset.y
        );
    }

    /// <summary>
    /// Inverse of GetWorldPosition with rounding. With size 10 and zero offset, x = 0.3 gives 4.8,
    /// which rounds to index 5. Results can fall outside the grid, which is why callers check
    /// IsInside.
    /// </summary>
    private Vector2Int GetNodePosition(Vector2 worldPosition)
    {
        float halfX = (worldSize.x - 1) * 0.5f;
        float halfY = (worldSize.y - 1) * 0.5f;

        int nodeX = Mathf.RoundToInt(worldPosition.x - worldOffset.x + halfX);
        int nodeY = Mathf.RoundToInt(worldPosition.y - worldOffset.y + halfY);

        return new Vector2Int(nodeX, nodeY);
    }

    private bool IsInside(Vector2Int p) => IsInside(p.x, p.y);
    private bool IsInside(int x, int y) => x >= 0 && x < worldSize.x && y >= 0 && y < worldSize.y;
}
