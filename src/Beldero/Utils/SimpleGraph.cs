/*
 * Holds a graph of nodes that wrap data values, where each node owns a one-way link list and a
 * cluster number. Nodes are never deleted directly. Setting Valid to false stores cluster 0, and
 * every enumeration, count and lookup then skips that node. Cleanup later strips such nodes from
 * the graph and from the link lists of the nodes that remain. StartingNode picks a low-degree node
 * to begin from, Other steps along a path, and ClusterizeData adapts a data comparison for
 * clustering.
 */
using System.Collections;
using System.Collections.Generic;

using System;

namespace Beldero.Utils
{
  public partial class SimpleGraph<T>
  {
    public class Node
    {
      public T Data;
      /// <summary>
      /// Created lazily on the first AddLink and set back to null by Cleanup when it empties, so
      /// every reader checks for null first.
      /// </summary>
      List<Node> links = null;
      int cluster = -1;
      public Node (T data) { Data = data; }
      public int Cluster {
        get { return cluster; }
        // Any value below 1, including 0, is stored as -1, so this setter can't invalidate a node;
        // a positive value on an invalidated node makes it valid again.
        set { cluster = value < 1 ? -1 : value; }
      }
      public bool Valid {
        get { return cluster != 0; }
        // Only false has an effect; true leaves the cluster unchanged, so a node can be revived
        // only through Cluster.
        set { if (value == false) cluster = 0; }
      }
      public IEnumerable<Node> Links {
        get { if (links != null) foreach (Node node in links) if (node.Valid) yield return node; }
      }
      public int LinksCount {
        get {
          if (links == null) return 0;
          int count = 0;
          foreach (Node node in links) if (node.Valid) count++;
          return count;
        }
      }
      public void Cleanup ()
      {
        if (links != null) {
          for (int i = links.Count-1; i >= 0; i--) {
            Node node = links[i];
            if (node.Valid == false) links.RemoveAt(i);
          }
          if (links.Count == 0) links = null;
          else links.TrimExcess();
        }
      }
      public int ClusterLinksCount {
        get {
          if (links == null) return 0;
          int count = 0;
          foreach (Node node in links) if (node.Valid && node.cluster == cluster) count++;
          return count;
        }
      }
      /// <summary>
      /// Returns the first valid link other than prev, which lets a caller walk a chain by passing
      /// the node it came from; returns null when there is none.
      /// </summary>
      public Node Other (Node prev, bool cluster_only = false)
      {
        if (links == null) return null;
        foreach (Node node in links) {
          if (node.Valid == false || node == prev) continue;
          if (cluster_only == false || node.cluster == cluster) return node;
        }
        return null;
      }
      public Node Other (HashSet<Node> prev, bool cluster_only = false)
      {
        if (links == null) return null;
        foreach (Node node in links) {
          if (node.Valid == false || prev.Contains(node)) continue;
          if (cluster_only == false || node.cluster == cluster) return node;
        }
        return null;
      }
      public Node FindLink (T data)
      {
        if (links == null) return null;
        foreach (Node node in links) if (node.Valid && node.Data.Equals(data)) return node;
        return null;
      }
      /// <summary>
      /// Self, null, invalid and already present nodes are ignored; the reverse call passes false
      /// so it doesn't recurse back here.
      /// </summary>
      public void AddLink (Node node, bool bidirectional = false)
      {
        if (node == this) return;
        if (node == null) return;
        if (node.Valid == false) return;
        // Add node
        if (links == null) links = new List<Node>();
        else if (links.Contains(node)) return;
        links.Add(node);
        // Bidirectional
        if (bidirectional) node.AddLink(this, false);
      }
      public void RemoveLink (Node node, bool bidirectional = false)
      {
        if (node == this) return;
        if (node == null) return;
        // Remove node
        if (links != null) links.Remove(node);
        // Bidirectional
        if (bidirectional) node.RemoveLink(this, false);
      }
      public bool LinkedTo (Node node, bool self_linked = false)
      {
        if (node == this) return self_linked;
        if (node == null) return false;
        if (node.Valid == false) return false;
        if (links == null) return false;
        foreach (Node n in links) if (n == node) return true;
        return false;
      }
      public bool LinkedToAny (IEnumerable<Node> nodes, bool self_linked = false) // any passed node is linked to
      {
        if (links == null && !self_linked) return false;
        foreach (Node node in nodes) {
          if (node.Valid == false) continue;
          if (self_linked && node == this) return true;
          if (links != null) foreach (Node link in links) if (link == node) return true;
        }
        return false;
      }
      /// <summary>
      /// Invalid passed nodes are skipped, and if none remain the result is false, so an empty
      /// sequence returns false.
      /// </summary>
      public bool LinkedToAll (IEnumerable<Node> nodes, bool self_linked = false) // every passed node is linked to
      {
        if (links == null && !self_linked) return false;
        bool linked = false;
        foreach (Node node in nodes) {
          if (node.Valid == false) continue;
          linked = false;
          if (self_linked && node == this) linked = true;
          else if (links != null) foreach (Node link in links) if (link == node) {
              linked = true;
              break;
            }
          if (linked == false) return false;
        }
        return linked;
      }
    }



    List<Node> nodes = new List<Node>();
    public IEnumerable<Node> Nodes {
      get {
        foreach (Node node in nodes) if (node.Valid) yield return node;
      }
    }
    public int NodesCount {
      get {
        int count = 0;
        foreach (Node node in nodes) if (node.Valid) count++;
        return count;
      }
    }
    /// <summary>
    /// Drops invalid nodes from the graph and prunes dead links from the rest, so surviving nodes
    /// also lose their links to the removed ones here.
    /// </summary>
    public void Cleanup ()
    {
      for (int i = nodes.Count-1; i >= 0; i--) {
        Node node = nodes[i];
        if (node.Valid == false) nodes.RemoveAt(i);
        else node.Cleanup();
      }
      nodes.TrimExcess();
    }
    /// <summary>
    /// There is no duplicate check: adding the same data twice creates two nodes, and Find returns
    /// the first valid one.
    /// </summary>
    public Node Add (T data)
    {
      Node node = new Node(data);
      nodes.Add(node);
      return node;
    }
    public Node Find (T data)
    {
      foreach (Node node in nodes) if (node.Valid && node.Data.Equals(data)) return node;
      return null;
    }


    /// <summary>
    /// Finds a suitable starting node from the given ones.
    /// </summary>
    public static Node StartingNode (IEnumerable<Node> nodes, bool cluster_only = false)
    {
      // Tracks two minima: best_node1 by total link count (or in-cluster count with cluster_only)
      // and best_node2 by in-cluster count, with ties keeping the first node seen; a node scoring
      // 0 on the first measure returns at once. Example: A has 3 links, 1 in its cluster, then B
      // has 2 links, both in cluster; best1 becomes B at 2, best2 stays A at 1, and since 1 < 2, A
      // is returned.
      Node best_node1 = null;
      int best_value1 = int.MaxValue;
      Node best_node2 = null;
      int best_value2 = int.MaxValue;
      foreach (Node node in nodes) {
        if (node.Valid == false) continue;
        int cluster_links_count = node.ClusterLinksCount;
        int links_count = cluster_only ? cluster_links_count : node.LinksCount;
        if (best_node1 == null || links_count < best_value1) {
          best_node1 = node;
          best_value1 = links_count;
          if (best_value1 == 0) return best_node1;
        }
        if (cluster_only) continue;
        if (best_node2 == null || cluster_links_count < best_value2) {
          best_node2 = node;
          best_value2 = cluster_links_count;
        }
      }
      if (cluster_only == false && best_value2 < best_value1) return best_node2;
      return best_node1;
    }
    /// <summary>
    /// Wraps the data comparison into a node comparison for Clusterize and passes successive
    /// through; the overload below also forwards the clusters list.
    /// </summary>
    public SimpleGraph<List<Node>> ClusterizeData (Func<T, T, bool> same_as, bool successive = true)
    {
      return Clusterize((Node node0, Node node1, List<List<Node>> clusters) => same_as(node0.Data, node1.Data), successive);
    }
    public SimpleGraph<List<Node>> ClusterizeData (Func<T, T, List<List<Node>>, bool> same_as, bool successive = true)
    {
      return Clusterize((Node node0, Node node1, List<List<Node>> clusters) => same_as(node0.Data, node1.Data, clusters), successive);
    }
  }
}
