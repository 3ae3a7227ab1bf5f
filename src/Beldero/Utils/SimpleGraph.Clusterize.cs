/*
 * The clustering half of SimpleGraph: numbers each connected group of "same" nodes from 1 and
 * builds the graph of those groups.
 */
using System.Collections.Generic;

using System;

namespace Beldero.Utils
{
  public partial class SimpleGraph<T>
  {
    /// <summary>
    /// Walks the valid links from a starting node of each unclustered part; a reached node joins the
    /// cluster when same_as holds between it and the node it was reached from (successive) or the
    /// cluster's first node. same_as also gets the clusters built so far. Returns a graph whose node
    /// data is each cluster's member list, with links between clusters whose members are linked.
    /// </summary>
    public SimpleGraph<List<Node>> Clusterize (Func<Node, Node, List<List<Node>>, bool> same_as, bool successive = true)
    {
      List<List<Node>> clusters = new List<List<Node>>();
      foreach (Node node in Nodes) node.Cluster = -1;
      List<Node> free = new List<Node>(Nodes);
      while (true) {
        free.RemoveAll(n => n.Cluster >= 1);
        Node seed = StartingNode(free);
        if (seed == null) break;
        List<Node> cluster = new List<Node>();
        clusters.Add(cluster);
        int number = clusters.Count;
        seed.Cluster = number;
        cluster.Add(seed);
        Queue<Node> queue = new Queue<Node>();
        queue.Enqueue(seed);
        while (queue.Count > 0) {
          Node node = queue.Dequeue();
          foreach (Node link in node.Links) {
            if (link.Cluster >= 1) continue;
            if (same_as(successive ? node : seed, link, clusters) == false) continue;
            link.Cluster = number;
            cluster.Add(link);
            queue.Enqueue(link);
          }
        }
      }
      SimpleGraph<List<Node>> graph = new SimpleGraph<List<Node>>();
      List<SimpleGraph<List<Node>>.Node> cluster_nodes = new List<SimpleGraph<List<Node>>.Node>();
      foreach (List<Node> cluster in clusters) cluster_nodes.Add(graph.Add(cluster));
      for (int i = 0; i < clusters.Count; i++)
        foreach (Node node in clusters[i])
          foreach (Node link in node.Links)
            if (link.Cluster != i + 1) cluster_nodes[i].AddLink(cluster_nodes[link.Cluster - 1], true);
      return graph;
    }
  }
}
