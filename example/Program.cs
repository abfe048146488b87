// Does the engine's part for ValleLia's pathfinding, and no more: runs the frames that build the graph
// from a tile map, makes the node assets as the Create menu would, and runs the benchmark's context-menu command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rentetor.Helpers.Coroutines;
using Rentetor.ValleLia.Pathfinding;
using Rentetor.ValleLia.Pathfinding.Benchmark;
using UnityEngine;

if (args.Length == 0)
{
    Console.WriteLine("Usage: dotnet run --project example -- example/map.txt");
    return 1;
}

string[] lines = File.ReadAllLines(args[0]);
if (lines.Any(line => line.Contains('S')) == false || lines.Any(line => line.Contains('T')) == false)
{
    Console.WriteLine($"{args[0]} needs a start S and a target T");
    return 1;
}

var nodes = new List<Node>();
Node start = null, target = null;

// The routine that makes the nodes, one line of tiles a frame: x is the column, y the line from the bottom.
IEnumerator MakeNodes()
{
    for (int line = 0; line < lines.Length; line++)
    {
        int y = lines.Length - 1 - line;
        for (int x = 0; x < lines[line].Length; x++)
        {
            var node = new Node(new Vector3(x, y), new Vector3Int(x, y));
            char tile = lines[line][x];
            if (tile == '#')
                node.BlockNode(true);
            else if (tile == 'S')
                start = node;
            else if (tile == 'T')
                target = node;
            nodes.Add(node);
        }
        yield return null;
    }
}

var compute = TilemapGraphComputer.ComputeGraph(MakeNodes(), new Vector3Int(lines.Max(line => line.Length), lines.Length, 1), nodes);
int frames = 0;
for (; compute.keepWaiting; frames++)
    CoroutineHelper.Update();

var path = new NodePath();
compute.computedGraph.FindPath(path, start, target);

var pathValue = ScriptableObject.CreateInstance<NodeListValue>();
pathValue.Value.AddRange(path.Nodes);
var targetReference = ScriptableObject.CreateInstance<NodeReference>();
targetReference.Value = path.Target;

if (targetReference.Value == null)
    Console.WriteLine("No route from S to T");
else
    Console.WriteLine($"Path to {targetReference.Value.Coordinates}: {string.Join(" ", pathValue.Value.Select(node => node.Coordinates))}, cost {path.Cost}");
Console.WriteLine($"Graph built in {frames} frames");

var benchmark = ScriptableObject.CreateInstance<DijkstraBenchmark>();
const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
typeof(DijkstraBenchmark).GetMethods(Members).Single(method => method.IsDefined(typeof(ContextMenuAttribute))).Invoke(benchmark, null);
var tests = (List<long>)typeof(DijkstraBenchmark).GetField("_tests", Members).GetValue(benchmark);
Console.WriteLine($"Benchmark: {string.Join(", ", tests)} ms");
return 0;
