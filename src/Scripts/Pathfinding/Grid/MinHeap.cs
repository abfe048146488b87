/*
 * Binary min-heap of nodes keyed by distance, used as a priority queue. Nodes sit in _arr in
 * array-heap layout, and _distances holds each node's Distance in the matching slot, so every swap
 * moves both arrays together. The key is read only in Add and SetDistance, so after a node's
 * Distance changes, SetDistance must be called or the heap order goes stale.
 */
using System;

namespace Rentetor.ValleLia.Pathfinding
{
    public class MinHeap
    {
        private const int InitialCapacity = 4;
        private Node[] _arr;
        /// <summary>
        /// Cached keys parallel to _arr; Compare reads these, not Node.Distance.
        /// </summary>
        private float[] _distances;
        /// <summary>
        /// Index of the last live slot; -1 means empty, and slots past it are ignored.
        /// </summary>
        private int _lastItemIndex;

        public MinHeap() : this(InitialCapacity) { }

        public MinHeap(int capacity)
        {
            _arr = new Node[capacity];
            _distances = new float[capacity];
            _lastItemIndex = -1;
        }

        public int Count => _lastItemIndex + 1;

        public void Add(Node item)
        {
            if (_lastItemIndex == _arr.Length - 1)
                Resize();

            _lastItemIndex++;
            _arr[_lastItemIndex] = item;
            _distances[_lastItemIndex] = item.Distance;

            MinHeapifyUp(_lastItemIndex);
        }

        public Node Remove()
        {
            if (_lastItemIndex == -1)
                throw new InvalidOperationException("The heap is empty");

            var root = _arr[0];
            // The last node fills the root and then sinks. Its old slot keeps a stale reference
            // that later reads skip, because they stop at _lastItemIndex.
            _arr[0] = _arr[_lastItemIndex];
            _distances[0] = _distances[_lastItemIndex];
            _lastItemIndex--;

            MinHeapifyDown(0);

            return root;
        }

        public void SetDistance(Node node)
        {
            // Linear search; a match past _lastItemIndex is a leftover from Remove, not a heap
            // member, and is ignored.
            int index = _arr.IndexOf(node);

            if (index < 0 || index > _lastItemIndex)
                return;

            _distances[index] = node.Distance;
            // Only one of the two calls moves the node: up when its key fell, down when it rose.
            MinHeapifyUp(index);
            MinHeapifyDown(index);
        }

        public Node Peek()
        {
            if (_lastItemIndex == -1)
                throw new InvalidOperationException("The heap is empty");

            return _arr[0];
        }

        public void Clear()
        {
            _lastItemIndex = -1;
            _arr.Clear(null);
            _distances.Clear(0f);
        }

        private void MinHeapifyUp(int index)
        {
            if (index == 0)
                return;

            int currentIndex = index;
            // Integer division gives both children the same parent; for example, indexes 5 and 6
            // both map to 2.
            int parentIndex = (index - 1) / 2;

            // Strict comparison: equal keys stop the climb, so ties are not swapped.
            if (Compare(currentIndex, parentIndex) < 0)
            {
                var temp = _arr[currentIndex];
                _arr[currentIndex] = _arr[parentIndex];
                _arr[parentIndex] = temp;

                var tempDistance = _distances[currentIndex];
                _distances[currentIndex] = _distances[parentIndex];
                _distances[parentIndex] = tempDistance;

                MinHeapifyUp(parentIndex);
            }
        }

        private void MinHeapifyDown(int index)
        {
            int leftChildIndex = index * 2 + 1;
            int rightChildIndex = index * 2 + 2;
            int smallestIndex = index;

            if (leftChildIndex <= _lastItemIndex && Compare(leftChildIndex, smallestIndex) < 0)
                smallestIndex = leftChildIndex;

            if (rightChildIndex <= _lastItemIndex && Compare(rightChildIndex, smallestIndex) < 0)
                smallestIndex = rightChildIndex;

            if (smallestIndex != index)
            {
                var temp = _arr[index];
                _arr[index] = _arr[smallestIndex];
                _arr[smallestIndex] = temp;

                var tempDistance = _distances[index];
                _distances[index] = _distances[smallestIndex];
                _distances[smallestIndex] = tempDistance;

                MinHeapifyDown(smallestIndex);
            }
        }

        private void Resize()
        {
            // Doubles capacity, for example from 4 to 8, copying both arrays in full.
            var newArr = new Node[_arr.Length * 2];
            for (int i = 0; i < _arr.Length; i++)
                newArr[i] = _arr[i];
            _arr = newArr;

            var newDistances = new float[_distances.Length * 2];
            for (int i = 0; i < _distances.Length; i++)
                newDistances[i] = _distances[i];
            _distances = newDistances;
        }

        private int Compare(int a, int b)
        {
            return _distances[a].CompareTo(_distances[b]);
        }
    }

}
