/*
 * Holds one shared, lazily read list of level-map nodes from the Node table in id order, and
 * writes round results back to that table. Reading Nodes reparses the table whenever GameData's
 * database object has changed, so lookups and updates use the current database.
 */
using System.Collections.Generic;

/// <summary>
/// Nodes manager.
/// - reads the nodes of the level map from the database
/// - records a played round; clearing a node unlocks the next one
/// </summary>
public class NodesManager
{
    private static NodesManager _instance;
    private List<Node> nodes;
    private SqliteDatabase parsedFrom;

    public static NodesManager Instance
    {
        get { return _instance ?? (_instance = new NodesManager()); }
    }

    public void ParseData()
    {
        parsedFrom = GameData.Instance.Database;
        nodes = new List<Node>();
        foreach (DataRow row in parsedFrom.ExecuteQuery("SELECT * FROM Node ORDER BY id").Rows)
        {
            nodes.Add(new Node(row));
        }
    }

    public List<Node> Nodes
    {
        get
        {
            if (nodes == null || parsedFrom != GameData.Instance.Database)
            {
                ParseData();
            }
            return nodes;
        }
    }

    public Node GetNodeById(int id)
    {
        return Nodes.Find(node => node.Id == id);
    }

    public void UpdateNode(int id, bool cleared, int stars)
    {
        Node node = GetNodeById(id);
        if (node == null)
        {
            return;
        }

        // A worse replay keeps the node cleared and keeps its best stars; each call still counts
        // as one play.
        node.Cleared = node.Cleared || cleared;
        if (stars > node.StarRating) node.StarRating = stars;
        node.PlayedCount++;
        // Booleans are stored as the text True or False, the same form the unlock below writes for
        // locked.
        parsedFrom.ExecuteNonQuery("UPDATE Node SET cleared = '" + node.Cleared + "', starRating = " + node.StarRating + ", playCount = " + node.PlayedCount + " WHERE id = " + id);

        Node next = GetNodeById(id + 1);
        // The node with the next id unlocks only on a clear, and only if it is still locked.
        if (cleared && next != null && next.Locked)
        {
            next.Locked = false;
            parsedFrom.ExecuteNonQuery("UPDATE Node SET locked = 'False' WHERE id = " + next.Id);
        }
    }
}
