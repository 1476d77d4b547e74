/*
 * Keeps an undirected graph of zooids: each edge lives in both zooids' neighbors collections,
 * while the graph itself holds only the node set. GetDisconnectedNodes runs a breadth-first search
 * from a start node and reports every known node it cannot reach, optionally treating one node as
 * removed. The node set is copied to a list before Unity serialization and rebuilt from it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An internally undirected graph, which means that all connections are two-way.
/// </summary>
[Serializable]
public class Graph : ISerializationCallbackReceiver
{
    [SerializeField]
    private List<Zooid> serializedNodes;

    [SerializeField]
    private List<NodePair> serializedPairs;

    private HashSet<Zooid> nodes = new HashSet<Zooid>();
    private HashSet<Zooid> tempHashSet = new HashSet<Zooid>();
    private Queue<Zooid> tempQueue = new Queue<Zooid>();

    /// <summary>
    /// Adds a two-way connection.
    /// </summary>
    public void AddConnection(Zooid nodeFrom, Zooid nodeTo)
    {
        nodeFrom.neighbors.Add(nodeTo);
        nodeTo.neighbors.Add(nodeFrom);
        nodes.Add(nodeFrom);
        nodes.Add(nodeTo);
    }

    /// <summary>
    /// Only the links are cut; both nodes stay in the node set, so they can later be reported as
    /// disconnected.
    /// </summary>
    public void RemoveConnection(Zooid node1, Zooid node2)
    {
        node1.neighbors.Remove(node2);
        node2.neighbors.Remove(node1);
    }

    public void RemoveNode(Zooid node)
    {
        // Each neighbor's back-link is removed before this node's set is cleared, so no other node
        // still references it.
        nodes.Remove(node);

        foreach(var neighbor in node.neighbors)
            neighbor.neighbors.Remove(node);

        node.neighbors.Clear();
    }

    /// <summary>
    /// Returns nodes that are disconnected from start.
    /// </summary>
    public void GetDisconnectedNodes(Zooid startNode, List<Zooid> disconnectedNodes, Zooid nodeToAssumeRemoved = null)
    {
        // The reused temporary collections avoid allocation and are cleared at the end, so calls
        // must not overlap.
        var visited = tempHashSet;
        var pending = tempQueue;

        pending.Enqueue(startNode);
        visited.Add(startNode);

        while (pending.Count > 0)
        {
            var current = pending.Dequeue();
            bool currentCanConnect = GrowthUtils.CanConnectTo(current);

            // The assumed-removed node is marked visited but its edges are not followed, so nodes
            // reachable only through it come out as disconnected.
            if (current == nodeToAssumeRemoved)
                continue;

            foreach (var neighbor in current.neighbors)
            {
                if (!visited.Contains(neighbor))
                {
                    visited.Add(neighbor);

                    // Neighbors failing CanConnectTo count as reached but are not expanded, so
                    // they never bridge to further nodes.
                    if (GrowthUtils.CanConnectTo(neighbor))
                        pending.Enqueue(neighbor);
                }
            }
        }

        // Results are appended, and the caller's list is not cleared first.
        foreach (var node in nodes)
        {
            if (!visited.Contains(node))
                disconnectedNodes.Add(node);
        }

        tempHashSet.Clear();
        tempQueue.Clear();
    }

    public void OnBeforeSerialize()
    {
        serializedNodes = new List<Zooid>(nodes);
    }

    public void OnAfterDeserialize()
    {
        nodes = new HashSet<Zooid>(serializedNodes);
    }

    [Serializable]
    public class NodePair : UnorderedPair<Zooid>
    {
        public NodePair(Zooid first, Zooid second) : base(first, second)
        {
        }
    }
}
