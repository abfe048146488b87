/*
 * Checks the pathfinding assets: the benchmark's context-menu command, found and invoked by
 * reflection as the example program does, and the node list and node reference assets keeping what
 * is put in them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rentetor.ValleLia.Pathfinding.Benchmark;
using UnityEngine;
using Xunit;

namespace Rentetor.ValleLia.Pathfinding.Tests
{
    public class AssetTests
    {
        [Fact]
        public void BenchmarkContextMenu_InsertsItsTotalAtTheFront()
        {
            var benchmark = ScriptableObject.CreateInstance<DijkstraBenchmark>();
            // Only non-public instance members are searched, so the private _tests field is found;
            // if the context-menu method were public it would not be listed and Single would
            // throw.
            const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;
            var tests = (List<long>)typeof(DijkstraBenchmark).GetField("_tests", Members).GetValue(benchmark);
            // The -1 marks the earlier first entry: finding it at index 1 afterwards shows the new
            // total went in at index 0 and nothing was cleared.
            tests.Add(-1);

            typeof(DijkstraBenchmark).GetMethods(Members).Single(method => method.IsDefined(typeof(ContextMenuAttribute))).Invoke(benchmark, null);

            Assert.Equal(2, tests.Count);
            Assert.True(tests[0] >= 0);
            Assert.Equal(-1, tests[1]);
        }

        [Fact]
        public void NodeAssets_HoldWhatIsPutInThem()
        {
            var nodes = TestGrid.Nodes(2, 1);
            var listValue = ScriptableObject.CreateInstance<NodeListValue>();
            var reference = ScriptableObject.CreateInstance<NodeReference>();

            listValue.Value.AddRange(nodes);
            reference.Value = nodes[1];

            Assert.Equal(nodes, listValue.Value);
            Assert.Same(nodes[1], reference.Value);
        }
    }
}
